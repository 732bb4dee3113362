/*
 * Keeps one manager that tracks which UI scene is current, which scenes are pushed over it, and
 * which shared scenes are in use. Scenes are created by class name through reflection, cached, and
 * reused until a Free method destroys them. ChangeToScene replaces the current scene and records
 * it in a history stack, which the back methods trim and replay. PushScene and PopScene layer
 * scenes on a second stack and tell the scene below when it loses or regains the top. Shared
 * scenes carry a SharedCount that ChangeToScene lowers and AddSharedScene raises, and they are
 * exited one frame later if still unused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Britero
{
	/// <summary>
	/// Scene Manager: 管理game里所有的scene
	/// Assume: Background(Camera), Scene, (ModalBox & MessageBox), TopToolBar, BottomToolBar
	/// </summary>
	public class SceneManager
	{
		/// <summary>
		/// Created on first access to Instance, so the whole game uses this one manager.
		/// </summary>
		private static SceneManager s_instance;
		/// <summary>
		/// Scenes by class name, each created once by GetScene and reused; changing to or pushing
		/// the same name always works on the same object.
		/// </summary>
		private Dictionary<string, Scene> m_cachedScenes = new Dictionary<string, Scene>();
		/// <summary>
		/// Shared scenes with a SharedCount of users; they stay out of history and are freed only
		/// when that count is zero or less.
		/// </summary>
		private Dictionary<string, Scene> m_cachedSharedScenes = new Dictionary<string, Scene>();
		/// <summary>
		/// ChangeToScene entries, with the current scene on top; only name and option are stored,
		/// so data is gone when going back.
		/// </summary>
		private Stack<SceneHistroy> m_histroy = new Stack<SceneHistroy>();
		/// <summary>
		/// Scenes pushed over CurrentScene, the visible one on top; when empty, CurrentScene is the
		/// top scene.
		/// </summary>
		private Stack<SceneHistroy> m_pushHistroy = new Stack<SceneHistroy>();
		
		private SceneManager(){}
		
		public static SceneManager Instance
		{
			get
			{
				if(s_instance == null)
					s_instance = new SceneManager();
				return s_instance;
			}
		}
		
		public Scene CurrentScene {get; private set;}
		/// <summary>
		/// Scene that last left through ChangeToScene or PopScene; the Free methods postpone
		/// destroying it.
		/// </summary>
		public Scene ExitingScene {get; set;}
		public Scene WaitingScene {get; private set;}
		
		/// <summary>
		/// 根据类名获取场景 并缓存场景
		/// </summary>
		/// <returns>The scene.</returns>
		/// <param name="sceneClassName">Scene class name.</param>
		public Scene GetScene(string sceneClassName)
		{
			// A cache hit returns the existing instance without calling Create again.
			if(m_cachedScenes.ContainsKey(sceneClassName))
			{
				return m_cachedScenes[sceneClassName];
			}
			
			// CreateInstance returns null for a name with no type in this assembly; a type that is
			// not a Scene also gives null, is not cached, and is built again on the next call.
			Scene scene = System.Reflection.Assembly.GetExecutingAssembly().CreateInstance(sceneClassName) as Scene;
			if(scene == null)
			{
				return null;
			}
			// Create runs once per instance, before it is cached and before any Enter.
			scene.Create();
			m_cachedScenes[sceneClassName] = scene;
			
			return scene;
		}
		
		/// <summary>
		/// 添加一个共享场景
		/// </summary>
		/// <returns>The scene.</returns>
		/// <param name="sceneClassName">Scene class name.</param>
		/// <param name="option">Option.</param>
		/// <param name="data">Data.</param>
		public Scene AddSharedScene(string sceneClassName, string option = null, Dictionary<string, object> data = null)
		{
			Scene scene = null;
			
			// Every call, cached or not, adds one user and calls Enter, so a shared scene already
			// showing is entered again with the new option and data.
			if(m_cachedSharedScenes.ContainsKey(sceneClassName))
			{
				scene = m_cachedSharedScenes[sceneClassName];
			}
			else
			{
				scene = System.Reflection.Assembly.GetExecutingAssembly().CreateInstance(sceneClassName) as Scene;
				scene.Create();
				m_cachedSharedScenes[sceneClassName] = scene;
			}
			
			scene.SharedCount++;
			scene.Enter(option, data);
			
			return scene;
		}
		
		/// <summary>
		/// Runs before a new scene enters, taking one user from every shared scene, never below
		/// zero; a count of 1 drops to 0 and returns to 1 if the new scene calls AddSharedScene.
		/// </summary>
		private void ReleaseSharedScenes()
		{
			foreach(string key in m_cachedSharedScenes.Keys)
			{
				Scene scene = m_cachedSharedScenes[key];
				if(scene.SharedCount > 0)
				{
					scene.SharedCount--;
				}
			}
		}
		/// <summary>
		/// Called one frame after ChangeToScene, so shared scenes re-added meanwhile keep a
		/// positive count; those still at zero are exited but stay cached.
		/// </summary>
		private void ExitUnusedSharedScenes()
		{
			foreach(string key in m_cachedSharedScenes.Keys)
			{
				Scene scene = m_cachedSharedScenes[key];
				if(scene.SharedCount <= 0)
				{
					scene.Exit();
				}
			}
		}
		
		/// <summary>
		/// 清除所有资源
		/// </summary>
		public void FreeAllSceneGroup()
		{
			// Scenes still showing or leaving are flagged to be destroyed once hidden rather than
			// now; the cache is emptied anyway, so GetScene builds fresh instances later.
			foreach (string key in new List<string>(m_cachedScenes.Keys)) 
			{
				Scene scene = m_cachedScenes[key];
				if (scene != null)
				{
					if(scene != CurrentScene && scene != ExitingScene)
					{
						scene.Destroy();
					}
                    else
                    {
                        scene.IsDestroyAfterHide = true;
                    }
				}
			}
			m_cachedScenes.Clear();

			// Keys are copied because entries are removed inside the loop; shared scenes still in
			// use stay cached.
			foreach(string key in new List<string>(m_cachedSharedScenes.Keys))
			{
				Scene scene = m_cachedSharedScenes[key];
				if(scene != null)
				{
					if(scene.SharedCount <= 0)
					{
						scene.Destroy();
						m_cachedSharedScenes.Remove(key);
					}
				}
			}

            // Frees assets the destroyed scenes no longer reference, then forces a garbage
            // collection.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
		}
		
		/// <summary>
		/// Same as FreeAllSceneGroup but limited to scenes whose CacheGroupName equals groupName;
		/// every matching scene leaves the cache.
		/// </summary>
		public void FreeSceneGroup(string groupName)
		{
			foreach (string key in new List<string>(m_cachedScenes.Keys)) 
			{
				Scene scene = m_cachedScenes [key];
				if (scene != null && scene.CacheGroupName == groupName)
				{
					m_cachedScenes.Remove(key);
                    // An exiting scene whose root is already inactive has finished hiding and is
                    // destroyed now; an active one is flagged like the current scene.
                    if (scene == ExitingScene && !scene.RootObject.activeSelf)
                    {
                        scene.Destroy();
                    }
					else if(scene != CurrentScene && scene != ExitingScene)
					{
						scene.Destroy();
					}
                    else
                    {
                        scene.IsDestroyAfterHide = true;
                    }
				}
			}

			foreach (string key in new List<string>(m_cachedSharedScenes.Keys)) 
			{
				Scene scene = m_cachedSharedScenes[key];
				if(scene != null && scene.CacheGroupName == groupName)
				{
					if(scene.SharedCount <= 0)
					{
						scene.Destroy();
						m_cachedSharedScenes.Remove(key);
					}
				}
			}

            Resources.UnloadUnusedAssets();
            System.GC.Collect();
		}
		
		/// <summary>
		/// Afterwards PushScene and PopScene refuse to run until ChangeToScene sets a current scene
		/// again.
		/// </summary>
		public void HideCurrentScene()
		{
			if (CurrentScene != null)
			{
				CurrentScene.Hide();
				CurrentScene = null;
			}
		}
		
		/// <summary>
		/// 切换场景 这回替换当前场景
		/// </summary>
		/// <param name="sceneClassName">Scene class name.</param>
		/// <param name="option">Option.</param>
		/// <param name="data">Data.</param>
		public void ChangeToScene(string sceneClassName, string option = null, Dictionary<string, object> data = null)
		{
			Scene scene = GetScene(sceneClassName);
			if (scene == null) {
				GameUtils.LogError ("scene class not found:"+sceneClassName);
				return;
			}
			
			// Pushed scenes are popped while CurrentScene is still set, because PopScene returns
			// early without one.
			if (CurrentScene != null) 
			{
                ClearAllPushedScenes();
                ExitingScene = CurrentScene;
				CurrentScene.Exit();
			}
            else{
                ExitingScene = null;
            }
			// Users are taken away before Enter, so AddSharedScene calls from the new scene count
			// toward keeping those shared scenes.
			ReleaseSharedScenes();
			
			scene.Enter(option, data);
			CurrentScene = scene;
			
			scene.CallNextFrame(ExitUnusedSharedScenes);
			
			// 添加到历史记录栈
			SceneHistroy histroy;
			// Changing to the scene that is already current exits and re-enters the same instance
			// and adds a second entry.
			histroy.sceneClassName = sceneClassName;
			histroy.option = option;
			m_histroy.Push(histroy);
			// 清理掉所有弹出的场景
			ClearAllPushedScenes();

            scene.AfterEnter();
		}
		
		/// <summary>
		/// 返回上一个场景
		/// </summary>
		public void GoBack() {
			// With history A,B,C (C on top): C and B are popped and ChangeToScene pushes B again,
			// leaving A,B.
			if (m_histroy.Count < 2) {
				return;
			}
			m_histroy.Pop();
			SceneHistroy histroy = m_histroy.Pop ();
			ChangeToScene (histroy.sceneClassName, histroy.option, null);
		}

		/// <summary>
		/// 回到某个scene
		/// </summary>
		/// <param name="sceneClassName">Scene class name.</param>
		/// <param name="option">Option.</param>
		/// <param name="data">Data.</param>
		public void BackToScene(string sceneClassName, string option = null, Dictionary<string, object> data = null) {
			// Pops until the named entry, removes it too, and re-enters it with its stored option
			// unless one is given; if never found, history ends up holding only the new entry.
			while (m_histroy.Count > 0) {
				SceneHistroy histroy = m_histroy.Pop();
				if (histroy.sceneClassName == sceneClassName) {
					ChangeToScene(sceneClassName, option != null ? option : histroy.option, data);
					return;
				}
			}
			
			ChangeToScene(sceneClassName, option, data);
        }
        /// <summary>
        /// 返回到上一个场景
        /// </summary>
        /// <param name="sceneClassName"></param>
        /// <param name="option"></param>
        /// <param name="data"></param>
        public void GoBackAndChangeToScene(string sceneClassName, string option = null, Dictionary<string, object> data = null)
        {
            // Replaces the current entry: A,B becomes A,C. With fewer than two entries nothing
            // happens.
            if (m_histroy.Count < 2)
            {
                return;
            }
            m_histroy.Pop();
            ChangeToScene(sceneClassName, option, data);
        }


        public void BackToAndChangeToScene(string backToSceneClassName, string sceneClassName, string option = null, Dictionary<string, object> data = null)
        {
            // Trims to the named entry but keeps it, so A,B,C back to A then changing to D gives
            // A,D; if A is absent, history becomes just D.
            while (m_histroy.Count > 0)
            {
                if (m_histroy.Peek().sceneClassName == backToSceneClassName)
                {
                    break;
                }
                m_histroy.Pop();
            }

            ChangeToScene(sceneClassName, option, data);
        }

        public void BackToAndChangeToScene(string backToSceneClassName, List<string> sceneClassName, string option = null, Dictionary<string, object> data = null)
        {
            while (m_histroy.Count > 0)
            {
                SceneHistroy histroy = m_histroy.Peek();
                if (histroy.sceneClassName == backToSceneClassName)
                {
                    break;
                }
                m_histroy.Pop();
            }

            // All names but the last are recorded without being entered, each with the same
            // option: back to A with X,Y,Z gives A,X,Y,Z, Z is entered, and GoBack then reaches Y.
            for (int i = 0; i < sceneClassName.Count - 1; ++i)
            {
                SceneHistroy histroy;
                histroy.sceneClassName = sceneClassName[i];
                histroy.option = option;
                m_histroy.Push(histroy);
            }

            ChangeToScene(sceneClassName[sceneClassName.Count - 1], option, data);
        }

		// 清除历史记录栈
		public void ClearHistroy() {
			m_histroy.Clear();
		}
		public string GetCurrentHistoryKey(){
			// Stack ToArray lists the top first, so history A,B,C gives the key C_B_A and an empty
			// history gives an empty string; the shared UIUtils builder is cleared before use.
			SceneHistroy[] array = m_histroy.ToArray();
			int count = array.Length;
			UIUtils.StringBuilder.Remove(0, UIUtils.StringBuilder.Length);
			for (int i = 0; i < count; ++i) {
				UIUtils.StringBuilder.Append(array[i].sceneClassName);
				UIUtils.StringBuilder.Append(i != count - 1 ? "_" : string.Empty);
			}
			GameUtils.Log("!!!!!!!!! history: " + UIUtils.StringBuilder.ToString());
			return UIUtils.StringBuilder.ToString();

		}

		/// <summary>
		/// 弹出一个场景，和ChangeToScene有点类似，但是pushed scene并不会清理掉其他场景，是覆盖在其他场景上
		/// </summary>
		/// <param name="sceneClassName">Scene class name.</param>
		/// <param name="option">Option.</param>
		/// <param name="data">Data.</param>
		/// <param name="isBlurCurrentScene">It will not make background clear if this is false.</param>
		/// <param name="isHideLowerPushScene">Hide lower push scene if this is true.</param>
		public Scene PushScene(string sceneClassName, string option = null, Dictionary<string, object> data = null, bool isBlurCurrentScene = true, bool isHideLowerPushScene = false)
		{
			if (CurrentScene == null) {
				GameUtils.LogError ("Error when PushScene: no current scene.");
				return null;
			}
			
			// Only the topmost pushed entry is compared; pushing the name already on top returns
			// null and changes nothing.
			if (m_pushHistroy.Count > 0) {
				SceneHistroy histroy = m_pushHistroy.Peek();
				if (histroy.sceneClassName.Equals (sceneClassName)) {
					return null;
				}
			}
			
			Scene scene = GetScene(sceneClassName);
			if (scene == null) {
				GameUtils.LogError ("scene class not found:"+sceneClassName);
				return null;
			}
			
			// The second argument is the inverse of isBlurCurrentScene.
			UIUtils.SetMainCameraBlur (true, !isBlurCurrentScene);
			
			// The new scene enters before the scene beneath is told it lost the top.
			scene.Enter (option, data);
			
			// The scene beneath is the previous pushed scene, or CurrentScene when nothing was
			// pushed.
			if (m_pushHistroy.Count > 0) {
				SceneHistroy histroy = m_pushHistroy.Peek();
				Scene lowTopScene = GetScene (histroy.sceneClassName);
				if (lowTopScene != null) {
					lowTopScene.OnLostTop (isHideLowerPushScene);
				}
			} else {
				CurrentScene.OnLostTop (isHideLowerPushScene);
			}
			
			// 添加到push场景栈
			SceneHistroy pushHistroy;
			pushHistroy.sceneClassName = sceneClassName;
			pushHistroy.option = option;
			m_pushHistroy.Push(pushHistroy);
			
			scene.AfterEnter();

			// Adjust top info bar
			if (m_cachedSharedScenes.ContainsKey ("TopInfoBar")) {
				Scene scene1 = m_cachedSharedScenes ["TopInfoBar"];
				if (scene1.SharedCount > 0) {
					scene1.RootObject.transform.SetAsLastSibling ();
				}
			}

			return scene;
		}
		
		/// <summary>
		/// Pops only the top pushed scene; with none pushed it does nothing, and CurrentScene is
		/// never popped here.
		/// </summary>
		public void PopScene(bool refreshBelowScene = false)
		{
			if (CurrentScene == null) {
				GameUtils.LogError ("Error when PopScene: no current scene.");
				return;
			}
			
			if (m_pushHistroy.Count < 1) {
				return;
			}
			
			SceneHistroy histroy = m_pushHistroy.Pop();
			Scene scene = GetScene(histroy.sceneClassName);
			scene.Exit();
			
			UIUtils.SetMainCameraBlur(false, false);
			// The popped scene becomes ExitingScene so the Free methods postpone destroying it.
			ExitingScene = scene;
			
			// The new top, the next pushed scene or CurrentScene, gets OnBecomeTop with
			// refreshBelowScene.
			if (m_pushHistroy.Count > 0) {
				SceneHistroy lastHistoty = m_pushHistroy.Peek();
				Scene lastScene = GetScene (lastHistoty.sceneClassName);
				if (lastScene != null) {
					lastScene.OnBecomeTop (refreshBelowScene);
				}
			} else {
				CurrentScene.OnBecomeTop(refreshBelowScene);
			}
		}
		
		/// <summary>
		/// Each pop makes the scene below the top in turn, down to CurrentScene, always without
		/// refresh.
		/// </summary>
		public void ClearAllPushedScenes()
		{
			while (m_pushHistroy.Count > 0) {
				PopScene(false);
			}
			
			m_pushHistroy.Clear();
		}
		
		public bool HasPopUpScene()
		{
			return m_pushHistroy.Count > 0;
		}
		
		/// <summary>
		/// 栈顶的场景
		/// </summary>
		/// <returns>The top scene.</returns>
		public Scene GetTopScene()
		{
			if (HasPopUpScene())
			{
				SceneHistroy histroy = m_pushHistroy.Peek();
				return GetScene(histroy.sceneClassName);
			}
			
			return CurrentScene;
		}
		
		/// <summary>
		/// 加入一个loading类型的Scene，要离开当前场景时，需要调用RemoveWaitingScene来让它退出
		/// </summary>
		/// <param name="waitingSceneName">Waiting scene name.</param>
		public void AddWaitingScene(string waitingSceneName)
		{
			// Entered with an empty option and no data, beside the current and pushed scenes
			// rather than on either stack.
			Scene scene = GetScene (waitingSceneName);
			if (scene == null) {
				GameUtils.LogError ("scene class not found:" + waitingSceneName);
				return;
			}
			
			scene.Enter(string.Empty, null);
			WaitingScene = scene;
		}
		
		public void RemoveWaitingScene()
		{
			// Exits the scene but WaitingScene still refers to it afterwards.
			WaitingScene.Exit();
		}
	}
}
