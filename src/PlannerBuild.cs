/*
 * Singleton component holding an inspector-set updateNumber.
 */
using UnityEngine;

public class PlannerBuild : SingletonMonoBehaviour<PlannerBuild>
{
	
	public int	updateNumber;
}
