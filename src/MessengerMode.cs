/*
 * Two messenger modes, with a listener either not required or required.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public enum MessengerMode
{
    DONT_REQUIRE_LISTENER
  , REQUIRE_LISTENER
}
