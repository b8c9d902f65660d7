/// <summary>
/// Shared base of the scene, popup and overlay handlers, each of which exposes a DoDataExchange
/// step.
/// </summary>
public interface IHandlerBase
{
	void DoDataExchange();
}
