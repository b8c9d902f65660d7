/*
 * Board shape selector, with TRIANGLE as zero and the others numbered after it.
 */
using UnityEngine;

public enum GameType{ TRIANGLE=0, SQUARE, HEXA}
