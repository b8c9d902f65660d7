/// <summary>
/// Popup handler that is given an untyped parameter when opened and is notified when it is left.
/// </summary>
public interface IPopupWnd : IHandlerBase
{
	void OnEnterPopup(object param);
	void OnLeavePopup();
}
