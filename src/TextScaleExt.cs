/*
 * Shrinks a tk2d text mesh uniformly so longer text fits in about count characters; count 10 with
 * 20 characters gives scale 0.5, and shorter text resets the scale to 1.
 */
using UnityEngine;

public static class TextScaleExt
{
    public static void SetTextScale(this tk2dTextMesh textMesh, int count)
    {
        if (textMesh.text.Length > count)
        {
            textMesh.transform.localScale = Vector3.one * ((float)count / textMesh.text.Length);
        }
        else
        {
            textMesh.transform.localScale = Vector3.one;
        }
    }
}
