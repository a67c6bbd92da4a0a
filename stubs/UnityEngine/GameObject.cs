// Stand-in for Unity's GameObject (engine not on this machine). Every GameObject's transform is a RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool dontDestroyOnLoad;
        readonly Transform rootTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            rootTransform = new RectTransform();
            Attach(rootTransform);
            Engine.roots.Add(rootTransform);
        }

        public Transform transform => rootTransform;

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy => activeSelfFlag && (rootTransform.parentTransform == null || rootTransform.parentTransform.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // A destroyed object quietly ignores SetActive here, where Unity throws a
            // MissingReferenceException.
            if (activeSelfFlag == value || destroyed)
                return;
            activeSelfFlag = value;
            Engine.Sync(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
                Engine.behaviours.Add(mb);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Cloning.AddComponent(this, componentType, 0);

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t)
                    list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (Component c in go.components)
                if (c is T t)
                    list.Add(t);
            foreach (Transform child in go.rootTransform.children)
                Collect(child.gameObject, includeInactive, list);
        }
    }
}
