/*
 * Shows the research entries as four ResearchButtonPan buttons, and tapping one opens
 * ResearchDetailScene for that entry. Create wires the back and help buttons. Every Enter adds the
 * shared scenes and refreshes the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using System.Collections.Generic;
using LitJson;

public class ResearchListScene : Scene
{
	private GameObject m_panContent;
	private List<ResearchButtonPan> m_researchButtonPanList;

	public ResearchListScene()
	{
		CacheGroupName = "research";
	}
	
	public override GameObject Create()
	{
		//load scene
		CreateFromPrefab (Game.Instance.CanvasObject, "UI/Research/research_list");

		//get controls
		m_panContent = FindChildObject ("pan_content");

		//add listeners
		AddButtonAction("btn_back", delegate {
			SceneManager.Instance.GoBack();
		});

		AddButtonAction ("btn_help", delegate {
			UIUtils.ShowHelp("help_research_centre");
		});

		m_researchButtonPanList = new List<ResearchButtonPan> ();

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		SceneManager.Instance.AddSharedScene("TopBlackBg");
		SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");
			
		RefreshData ();
	}

	public override void Exit()
	{
		act.SetTrigger ("out");
	}

	private void RefreshData()
	{
		JsonData researchType = DataMgr.Instance.ResearchType;
		// Slot i shows research index researchIds[i]. Slots 0 and 2 keep their own index, while
		// slot 1 shows research 3 and slot 3 shows research 1.
		int[] researchIds = new int[] {0, 3, 2, 1};
		

		for (int i = 0; i < 4; i++) 
		{
			ResearchButtonPan buttonPan= null;

			//create research button pan
			if(i >= m_researchButtonPanList.Count)
			{
				buttonPan = new ResearchButtonPan();
				buttonPan.Create (this, m_panContent, i);
				m_researchButtonPanList.Add(buttonPan);
			}
			else
			{
				buttonPan = m_researchButtonPanList[i];
			}

			//fill content
			int index = researchIds[i];
			buttonPan.RefreshData (index, null, null, delegate {

				Dictionary<string, object> enterData = new Dictionary<string, object>();
				enterData["index"] = index;

				SceneManager.Instance.ChangeToScene("ResearchDetailScene", null, enterData);

			});
		}

	}


}
