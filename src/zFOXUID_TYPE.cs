/// <summary>
/// Id type choice, NUMBER or GUID, with NUMBER as the zero default.
/// </summary>
public enum zFOXUID_TYPE
{
	NUMBER,
	GUID,
}
