/*
 * Show and hide animations exposed as coroutines, so callers can yield on them.
 */
using System.Collections;

public interface IAnimationHandler
{
	IEnumerator CoShowAnimation();
	IEnumerator CoHideAnimation();

}
