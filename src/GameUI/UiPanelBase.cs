using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// Declares no Awake or Start, so panels are free to declare their own.
    /// </summary>
    public class UiPanelBase : MonoBehaviour
    {
        public virtual void Init()
        {
        }

        public virtual void Show(bool value)
        {
            gameObject.SetActive(value);
        }
    }
}
