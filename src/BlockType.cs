/*
 * Four block kinds with fixed integer values, NORMAL being zero.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public enum BlockType { NORMAL = 0, HINT = 1, SHADOW = 2, INIT = 3 }
