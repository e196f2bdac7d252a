/*
 * Sets whether the assigned UI element's game object is active.
 */
using UnityEngine;

public class ShowHideUIElement : MonoBehaviour
{
    public RectTransform TargetElement;
    public void Show(bool show)
    {
        TargetElement.gameObject.SetActive(show);
    }
}
