using System.Linq;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// A UI window. Before it is first shown InitView binds its parts and InitListener runs; Init runs on every
    /// showing. HideThisView hides it and calls OnViewHide.
    /// </summary>
    public abstract class BaseWindow : MonoBehaviour
    {
        private bool viewInited;

        public abstract void Init();

        protected abstract void InitView();

        protected abstract void InitListener();

        public virtual void OnViewHide() { }

        public void ShowThisView()
        {
            if (!viewInited)
            {
                InitView();
                InitListener();
                viewInited = true;
            }
            gameObject.SetActive(true);
            Init();
        }

        public void HideThisView()
        {
            gameObject.SetActive(false);
            OnViewHide();
        }

        protected void BindUi(ref GameObject field, string childName)
        {
            field = GetComponent<BaseWindowGenerateScripts>().FindChild(childName);
        }

        protected void BindUi<T>(ref T field, string childName) where T : Component
        {
            field = GetComponent<BaseWindowGenerateScripts>().FindChild(childName).GetComponent<T>();
        }

        protected void DisPlayObj(bool show, Component component)
        {
            component.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// The window's generated part: finds its children by name, hidden ones too.
    /// </summary>
    public class BaseWindowGenerateScripts : MonoBehaviour
    {
        public GameObject FindChild(string childName)
        {
            return gameObject.GetComponentsInChildren<Transform>(true).First(t => t.name == childName).gameObject;
        }
    }
}
