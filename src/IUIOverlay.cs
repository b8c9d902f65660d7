/// <summary>
/// Overlay handler that is given an untyped parameter on entry and is notified when it is left.
/// </summary>
public interface IUIOverlay : IHandlerBase
{
	void OnEnterUIOveray(object param);
	void OnLeaveUIOveray();
}
