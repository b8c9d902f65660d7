/// <summary>
/// Three rate choices, LOVE, NOTREALLY and CLOSE, valued zero to two.
/// </summary>
public enum RateType { LOVE = 0, NOTREALLY = 1, CLOSE = 2 }
