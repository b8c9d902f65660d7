/// <summary>
/// Short name for the game's data, DataContainer&lt;Data.Root&gt;.Data.
/// </summary>
public static class DataContainer
{
	public static global::Data.Root Data { get { return DataContainer<global::Data.Root>.Data; } }
}
