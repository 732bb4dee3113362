/*
 * Base type for a UI screen built around one root GameObject, plus static helpers for searching
 * and editing UI hierarchies. A subclass's Create builds the root, usually through
 * CreateFromPrefab, which makes it inactive and records its parent. Enter parses the option
 * string, attaches and shows the root and starts its animation. Hide detaches and deactivates the
 * root and stops coroutines on ScriptObject. Destroy removes the root and releases every prefab
 * name this scene loaded. Delayed calls run as coroutines on ScriptObject, so they start only
 * after Enter and end when Hide runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Britero
{
    public class Scene
    {
        public delegate void CommonFunction(LitJson.JsonData data);
        public delegate void FuncNoParam();

        private GameObject m_rootObj;
        public GameObject RootObject
        {
            get { return m_rootObj; }
            // Setting the root also refreshes the cached Animator, so act is null whenever the
            // root is null or has no Animator.
            set
            {
                m_rootObj = value;
                act = m_rootObj == null ? null : m_rootObj.GetComponent<Animator>();
            }
        }

        /// <summary>
        /// Enter sets this to a MonoBehaviour on the root, so it is null before the first Enter.
        /// DelayCall, DelayCallFunc and CallNextFrame do nothing while it is null.
        /// </summary>
        public MonoBehaviour ScriptObject { get; private set; }
        public string CacheGroupName { get; set; }  // 资源组的名称，不同的组可以分开释放
        public int SharedCount { get; set; }        // 资源组被使用的计数，目前只用来配合文件缓存，实现引用计数
        public bool IsDestroyAfterHide { get; set; } // 标记这个Scene所属的目标是否需要在Hide之后销毁(主要用于界面用户手动关闭的界面)

        /// <summary>
        /// CreateFromPrefab records this only when the prefab was found; Enter attaches the root
        /// under it.
        /// </summary>
        private GameObject m_parent;
        protected Animator act;     // 动画控制对象
        protected Dictionary<string, string> m_options = new Dictionary<string, string>(); // Scene本地的参数列表，在进入界面的时候把参数分离出来存在这儿
        private HashSet<string> m_prefabNames = new HashSet<string>();  // 对象所对应的prefab的名称列表，用来在销毁/隐藏的时候清理PrefabManager

        // 创建对应的RootObject，需要重载
        public virtual GameObject Create()
        {
            return null;
        }

        // 把RootObject显示出来
        public virtual void Enter(string option, Dictionary<string, object> data)
        {
			// Options are parsed before the animation check, so an "anim" entry from this call
			// decides the trigger.
			ParseOption(option);
            // Passing false keeps the root's local position, rotation and scale rather than its
            // world placement.
            RootObject.transform.SetParent(m_parent.transform, false);
            RootObject.SetActive(true);

            // Option "anim=slide" sets the trigger "slide", "anim=none" sets none, and no anim
            // option sets "in". Nothing is triggered when the Animator is missing or not active
            // and enabled.
            if (act != null && act.isActiveAndEnabled)
            {
                if (m_options.ContainsKey("anim"))
                {
                    string animTag = m_options["anim"];
                    if (animTag != "none")
                    {
                        act.SetTrigger(animTag);
                    }
                }
                else
                {
                    act.SetTrigger("in");
                }
            }

            // This is assigned after activation, so helpers that start coroutines work from here
            // on.
            ScriptObject = RootObject.GetComponent<MonoBehaviour>();
        }

        // 关闭界面
        public virtual void Exit()
        {
            Hide();
        }

        public virtual void AfterEnter()
        {
            // Broadcast with a null param to every listener of this name, whichever scene entered.
            EventSystem.Instance.TriggerEvent("EventAfterEnter");
        }

        // 界面置于顶层，需要时刷新
        public virtual void OnBecomeTop(bool needRefresh)
        {
        }

        // 界面失去顶层，被压入界面栈中
        public virtual void OnLostTop(bool isHide)
        {
        }

        // 界面入场动画完成回调
        public virtual void DidIn()
        {
        }

        // 界面出场动画完成回调
        public virtual void DidOut()
        {
            // When the exit animation ends, the screen is hidden, and destroyed as well if
            // IsDestroyAfterHide is set.
            Hide();
        }

        // 隐藏所有界面对象
        public virtual void Hide()
        {
            if (RootObject != null)
            {
                // 销毁在Hide里面需要销毁的对象
                var objs = GameObject.FindGameObjectsWithTag("DestoryWhenHide");
                // FindGameObjectsWithTag returns only active objects from the whole scene. Only
                // those whose direct parent is the root are destroyed, so tagged deeper
                // descendants stay.
                foreach (var obj in objs)
                {
                    if (obj.transform.parent != null && obj.transform.parent.gameObject == RootObject)
                    {
                        GameObject.Destroy(obj);
                    }
                }

                RootObject.SetActive(false);
                // The inactive root stays outside the parent until the next Enter attaches it
                // again.
                RootObject.transform.SetParent(null, false);
            }

            if (ScriptObject != null)
            {
                ScriptObject.StopAllCoroutines();
            }

            if (IsDestroyAfterHide)
            {
                // The flag is cleared before Destroy, so a scene reused later is not destroyed on
                // its next Hide unless the flag is set again.
                IsDestroyAfterHide = false;
                this.Destroy();
            }
        }

        // 销毁所有界面对象
        public virtual void Destroy()
        {
            if (RootObject != null)
            {
                GameObject.Destroy(RootObject);
                // Going through the setter also clears the cached Animator.
                RootObject = null;
            }

            // Each freed name is removed from the shared cache, so a later GetPrefab for it loads
            // again.
            foreach (var name in m_prefabNames)
            {
                PrefabManager.Instance.FreePrefab(name);
            }
            m_prefabNames.Clear();
        }

        // name is the 'scene name' in LoadingView 
        protected void CreateFromPrefab(GameObject parent, string name)
        {
            Object prefab = PrefabManager.Instance.GetPrefab(name);
            if (prefab != null)
            {
                RootObject = Object.Instantiate(prefab) as GameObject;
                // AddButtonAction's click handler climbs to the "RootObj" tag when checking the
                // exit animation.
                RootObject.tag = "RootObj";
                // The root stays hidden until Enter shows it.
                RootObject.SetActive(false);
                UIEventController uiEvtCtrl = RootObject.GetComponent<UIEventController>();
                if (uiEvtCtrl != null)
                {
                    // Gives the controller on the prefab a reference to this scene.
                    uiEvtCtrl.Scene = this;
                }

                m_parent = parent;
                m_prefabNames.Add(name);
            }
            else
            {
                // On a missing prefab RootObject is cleared and m_parent keeps its earlier value.
                RootObject = null;
            }
            if (RootObject != null)
            {
                replaceText(RootObject.transform);
            }
        }

        public GameObject InstantiatePrefab(GameObject parent, string prefabName, bool isNeedReplaceText = true)
        {
            if (parent == null)
            {
                // Returns null without loading when parent is missing, and also returns null when
                // the prefab is not found.
                GameUtils.LogError("parent is null when instantiate prefab " + prefabName);
                return null;
            }

            GameObject obj = null;
            Object prefab = PrefabManager.Instance.GetPrefab(prefabName);
            if (prefab != null)
            {
                obj = Object.Instantiate(prefab) as GameObject;
                // Unlike CreateFromPrefab, the copy is active as soon as it is attached.
                obj.SetActive(true);
                obj.transform.SetParent(parent.transform, false);
                // Recorded so that Destroy releases this prefab name too.
                if (!m_prefabNames.Contains(prefabName))
                {
                    m_prefabNames.Add(prefabName);
                }
            }

            if (obj != null && isNeedReplaceText)
            {
                replaceText(obj.transform);
            }

            return obj;
        }

        // 遍历节点树，并替换以"str_"开头的文本对象
        private static void replaceText(Transform root)
        {
            // Only descendants are visited, not root itself, and the walk recurses into every
            // child, str_ nodes included.
            int childCount = root.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Transform node = root.GetChild(i);
                string nodeName = node.gameObject.name;
                if (nodeName.StartsWith("str_"))
                {
                    Text uiText = node.gameObject.GetComponent(typeof(Text)) as Text;
                    // A node named "str_title" gives the key "title".
                    string textKey = nodeName.Substring(4);
                    string text = TextData.Instance[textKey];
                    // 如果没被替换过，表示取值失败了，那么不做处理，把原始的文本内容显示在界面上
                    if (text != "?" + textKey)
                    {
                        uiText.text = text;
                    }
                    else
                    {
                        // On a lookup miss the prefab's own text is kept and marked, so "Start"
                        // becomes "Start@".
                        uiText.text += "@";
                    }
                }

                replaceText(node);
            }
        }

        // 在节点树当中查找名为name的节点
        public static Transform FindChildRecursion(Transform parent, string name)
        {
            // Direct children are checked first, so a direct child named name wins over a deeper
            // match. Otherwise subtrees are searched depth-first in child order and the first hit
            // is returned.
            Transform t = parent.FindChild(name);
            if (t == null)
            {
                int childCount = parent.childCount;
                for (int i = 0; i < childCount; i++)
                {
                    Transform child = parent.GetChild(i);
                    Transform ret = FindChildRecursion(child, name);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
                return null;
            }
            else
            {
                return t;
            }
        }

        // 在parnet的父节点中往上查找tag相同的节点
        public static Transform FindParentWithTag(Transform child, string tag)
        {
            // The starting transform itself counts. The walk goes up to the scene root and returns
            // null when no node on the way has the tag.
            if (child.tag == tag)
            {
                return child;
            }
            else if (child.parent != null)
            {
                return FindParentWithTag(child.parent, tag);
            }

            return null;
        }

        // 在RootObject节点树下查找名为<buttonName>的按钮节点，并且赋予<action>的点击响应
        protected void AddButtonAction(string buttonName, UnityAction action, bool playDefaultSfx = true)
        {
            AddButtonAction(RootObject, buttonName, action, playDefaultSfx);
        }

        // 在<parent>节点树下查找名为<buttonName>的按钮节点，并且赋予<action>的点击响应
        public static void AddButtonAction(GameObject parent, string buttonName, UnityAction action, bool playDefaultSfx = true)
        {
            // Nothing happens when no node has that name or the node has no Button.
            GameObject button = FindChildObject(parent, buttonName);
            if (button != null)
            {
                Button btn = button.GetComponent<Button>();
                AddButtonAction(btn, action, playDefaultSfx);
            }
        }

        public static void AddButtonAction(Button btn, UnityAction action, bool playDefaultSfx = true)
        {
            if (btn != null)
            {
                // Clearing first means calling this again for the same button replaces the handler
                // instead of adding a second one.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    // The sound plays before the animation check, so a click ignored during
                    // "page_out" still makes a sound.
                    if (playDefaultSfx)
                    {
                        if (btn.name == "btn_back")
                        {
                            AudioManager.Instance.PlaySoundEffect("back");
                        }
                        else
                        {
                            AudioManager.Instance.PlaySoundEffect("click");
                        }
                    }

                    var root = FindParentWithTag(btn.gameObject.transform, "RootObj");
                    if (root != null)
                    {
                        Animator act = root.GetComponent<Animator>();
                        if (act != null)
                        {
                            // Clicks are dropped while the enclosing root's base layer is in state
                            // "page_out", so a leaving screen does not react.
                            if (act.GetCurrentAnimatorStateInfo(0).IsName("page_out"))
                            {
                                return;
                            }
                        }
                    }

                    action();
                });
            }
        }

        public static void AddToggleAction(Toggle toggle, UnityAction<bool> action)
        {
            // Existing listeners are kept, so calling this twice adds two. The "tab" sound plays
            // on every change, on or off, and a null action is allowed.
            toggle.onValueChanged.AddListener((b) =>
            {
                AudioManager.Instance.PlaySoundEffect("tab");
                if (action != null)
                {
                    action(b);
                }
            });
        }

        protected GameObject FindChildObject(string name)
        {
            return FindChildObject(RootObject, name);
        }

        // 在<parent>节点树当中，查找名为<name>的节点
        public static GameObject FindChildObject(GameObject parent, string name)
        {
            // Returns null rather than throwing when nothing matches.
            Transform t = FindChildRecursion(parent.transform, name);

            if (t == null)
            {
                return null;
            }
            else
            {
                return t.gameObject;
            }
        }

        // 在<parent>节点树当中，查找名为<name>的节点，把所有节点添加到<objList>当中去
        static private void FindAllChildrenWithNameInner(GameObject parent, string name, string exceptionNodeName, List<GameObject> objList)
        {
            // Nothing below a node named exceptionNodeName is searched. That node can still be
            // collected itself when it matches name, because it is added before this check runs on
            // it.
            if (parent.name == exceptionNodeName)
            {
                return;
            }

            int childCount = parent.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject obj = parent.transform.GetChild(i).gameObject;
                // parent itself is never compared with name, only its descendants.
                if (obj.name == name)
                {
                    objList.Add(obj);
                }

                // 继续向下搜索
                FindAllChildrenWithNameInner(obj, name, exceptionNodeName, objList);
            }
        }
        public static List<GameObject> FindAllChildrenWithName(GameObject parent, string name, string exceptionNodeName = null)
        {
            List<GameObject> objList = new List<GameObject>();
            FindAllChildrenWithNameInner(parent, name, exceptionNodeName, objList);

            return objList;
        }

        // 删除所有能导致树布局变动的子节点（而不是单纯的把节点隐藏）
        public static void RemoveAllChildren(GameObject parent)
        {
            // Destroy takes effect at the end of the frame, so the children still count in
            // childCount until then.
            for (int iChild = parent.transform.childCount - 1; iChild >= 0; iChild--)
            {
                GameObject child = parent.transform.GetChild(iChild).gameObject;
                GameObject.Destroy(child);
            }
        }

        // 删除节点树中所有带有<tag>标签的子节点
        public static void RemoveChildrenWithTag(GameObject parent, string tag)
        {
            for (int iChild = parent.transform.childCount - 1; iChild >= 0; iChild--)
            {
                GameObject child = parent.transform.GetChild(iChild).gameObject;
                // A tagged child is destroyed with its whole subtree; untagged children are
                // searched further down.
                if (child.tag == tag)
                {
                    GameObject.Destroy(child.gameObject);
                }
                else
                {
                    RemoveChildrenWithTag(child, tag);
                }
            }
        }

        // 给<obj>及其所有Child都设置新的实质图层
        public static void SetLayer(GameObject obj, int layer)
        {
            obj.layer = layer;
            for (int ite = 0; ite < obj.transform.childCount; ite++)
            {
                SetLayer(obj.transform.GetChild(ite).gameObject, layer);
            }
        }

        // 延迟调用某方法
        static private IEnumerator DelayedFunc(float delaySeconds, CommonFunction func, LitJson.JsonData parameters)
        {
            // WaitForSeconds uses scaled time, so a Time.timeScale of 0 holds the call back.
            yield return new WaitForSeconds(delaySeconds);
            func(parameters);
        }
        public void DelayCall(float delaySeconds, CommonFunction func, LitJson.JsonData parameters = null)
        {
            if (ScriptObject != null)
            {
                // The coroutine runs on ScriptObject, so Hide's StopAllCoroutines cancels pending
                // calls. With no ScriptObject the call is dropped silently.
                ScriptObject.StartCoroutine(DelayedFunc(delaySeconds, func, parameters));
            }
        }

        static private IEnumerator DelayedFuncNoParam(float delaySeconds, FuncNoParam func)
        {
            yield return new WaitForSeconds(delaySeconds);
            func();
        }
        static private IEnumerator NextFrameFuncNoParam(FuncNoParam func)
        {
            // WaitForEndOfFrame resumes after the current frame has rendered.
            yield return new WaitForEndOfFrame();
            func();
        }

        public Coroutine DelayCallFunc(float delaySeconds, FuncNoParam func)
        {
            if (ScriptObject != null)
            {
                // The returned Coroutine can be passed to StopCoroutine; null means nothing was
                // scheduled.
                return ScriptObject.StartCoroutine(DelayedFuncNoParam(delaySeconds, func));
            }
            return null;
        }
        public void CallNextFrame(FuncNoParam func)
        {
            if (ScriptObject != null)
            {
                ScriptObject.StartCoroutine(NextFrameFuncNoParam(func));
            }
        }

        protected void ParseOption(string optionString)
        {
            // Cleared first, so options from an earlier Enter never carry over, even when
            // optionString is null.
            m_options.Clear();

            if (optionString == null)
            {
                return;
            }

            // "anim=none&&x&anim=in" yields the one entry anim=in. Empty parts are dropped, parts
            // without '=' are skipped and a later key overwrites an earlier one.
            string[] options = optionString.Split(new char[] { '&' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string option in options)
            {
                if (option.Contains("="))
                {
                    // Every '=' splits the part, so "a=b=c" stores only "b" for key "a".
                    string[] kv = option.Split(new char[] { '=' });
                    if (m_options.ContainsKey(kv[0]))
                    {
                        m_options[kv[0]] = kv[1];
                    }
                    else
                    {
                        m_options.Add(kv[0], kv[1]);
                    }
                }
            }
        }
    }
}
