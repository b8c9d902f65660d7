/// <summary>
/// Supported locales numbered from zero; MAX_LOCALE comes after the last one and so equals their
/// count, five.
/// </summary>
public enum LocaleType
{
	EN	= 0,
	SE,
	DK,
	NO,
	DE,
	MAX_LOCALE,
}
