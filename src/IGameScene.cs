/// <summary>
/// Scene handler that is given an untyped parameter on entry and is notified when the scene is
/// left.
/// </summary>
public interface IGameScene : IHandlerBase
{
	void OnEnterScene(object param);
	void OnLeaveScene();
}
