// Stand-in for the maker's framework PlaneMeshObject: a plain quad component (GooglePlayPopupHandler's bg).
using UnityEngine;

public class PlaneMeshObject : MonoBehaviour
{
}
