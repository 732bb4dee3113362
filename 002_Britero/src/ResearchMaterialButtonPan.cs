/*
 * Wraps one research_material_button instance whose two HoldButtons support both tapping and
 * holding. RefreshData binds the tap actions, then rebuilds the pointer listeners so that holding
 * either button repeats its action: first 0.5 s after the press, then every 0.1 s until release.
 * ChangeSelectState sets the selected look and the amount label. Create must run first, because
 * the other methods use the controls it caches.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;
using System.Collections.Generic;
using System.Collections;

public class ResearchMaterialButtonPan
{
	private HoldButton m_btnMinus;
	private HoldButton m_btnFighter;
	private Image m_imgFighter;
	private Image m_imgTop;
	private Text m_txtAmount;
	private Text m_txtFighterNameShadow;
	private Text m_txtFighterName;
	private Image m_btnBg;

	
	private static readonly Color defaultSelectedBgColor = new Color (0.188f, 0.690f, 0.658f, 0.706f);
	
	public ResearchMaterialButtonPan()
	{
	}
	
	public GameObject Create(Scene scene, GameObject parent)
	{
		GameObject holder = scene.InstantiatePrefab(parent, "UI/Research/research_material_button");
		m_btnMinus = Scene.FindChildObject(holder, "btn_minus").GetComponent<HoldButton>();
		m_btnFighter = Scene.FindChildObject(holder, "btn_fighter").GetComponent<HoldButton>();
		m_imgFighter = Scene.FindChildObject(holder, "img_fighter").GetComponent<Image>();
		m_imgTop = Scene.FindChildObject(holder, "img_top").GetComponent<Image>();
		m_txtAmount = Scene.FindChildObject(holder, "txt_amount").GetComponent<Text>();
		m_txtFighterNameShadow = Scene.FindChildObject(holder, "txt_fighter_name_shadow").GetComponent<Text>();
		m_txtFighterName = Scene.FindChildObject(holder, "txt_fighter_name").GetComponent<Text>();
		m_btnBg = m_btnFighter.gameObject.GetComponent<Image>();
		
		return holder;
	}
	
	public void RefreshData(FighterMaterial fighterMaterial, UnityAction action, UnityAction minusAction)
	{
		if( action != null)
		{
			Scene.AddButtonAction(m_btnFighter, action);
		}
		
		if( minusAction != null)
		{
			Scene.AddButtonAction(m_btnMinus, minusAction);
		}

		// Old pointer listeners are removed first, so refreshing a reused cell does not stack a
		// second repeat loop.
		m_btnFighter.onPointerDown.RemoveAllListeners ();
		m_btnFighter.onPointerUp.RemoveAllListeners ();
		m_btnMinus.onPointerDown.RemoveAllListeners ();
		m_btnMinus.onPointerUp.RemoveAllListeners ();

		m_btnFighter.onPointerDown.AddListener (delegate {

			// For a press at time 0, the first repeat comes at 0.6 s (the 0.5 s wait plus one 0.1
			// s step), then at 0.7 s, 0.8 s and so on.
			m_btnFighter.StartCoroutine(DelayedFunc(0.5f, delegate {

				UnityAction callback = null;

				// The callback schedules itself through a new 0.1 s coroutine each time. It stops
				// scheduling once the button is no longer active.
				callback = delegate {

					if(m_btnFighter.IsActive())
					{
						m_btnFighter.StartCoroutine(DelayedFunc(0.1f, delegate {

							action();

							callback();

						}));
					}
				};

				callback();

			}));
		});

		m_btnFighter.onPointerUp.AddListener (delegate {

			if(m_btnFighter.IsActive())
			{
				// Release stops every coroutine on the button, which ends the repeat chain at
				// whichever step is waiting.
				m_btnFighter.StopAllCoroutines();
			}

		});

		//add down and press events for minus button
		m_btnMinus.onPointerDown.AddListener (delegate {
			
			m_btnMinus.StartCoroutine(DelayedFunc(0.5f, delegate {
				
				UnityAction callback = null;
				
				callback = delegate {
					
					if(m_btnMinus.IsActive())
					{
						m_btnMinus.StartCoroutine(DelayedFunc(0.1f, delegate {
							
							minusAction();
							
							callback();
							
						}));
					}
				};
				
				callback();
				
			}));
		});
		
		m_btnMinus.onPointerUp.AddListener (delegate {
			
			if(m_btnMinus.IsActive())
			{
				m_btnMinus.StopAllCoroutines();
			}
			
		});
		
		Fighter f = fighterMaterial.DummyFighter;
		int rating = (int)f.StaticData["rating"];
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite(f);
		m_imgTop.sprite = UIUtils.GetRatingSmallEdgeSprite(rating);
		// Shows the owned count with an "x" prefix.
		m_txtAmount.text = "x" + fighterMaterial.Count;
		
		m_txtFighterNameShadow.text = f.GetName();
		m_txtFighterNameShadow.color = Color.black;
		
		m_txtFighterName.text = f.GetName();
		m_txtFighterName.color = UIUtils.GetRatingColor(rating);
		
		m_btnMinus.gameObject.SetActive (false);
	}
	
	public void ChangeSelectState(bool isSelect, int count)
	{
		if (isSelect) {
			m_btnBg.color = defaultSelectedBgColor;
			m_btnMinus.gameObject.SetActive (true);
		} else {
			m_btnBg.color = Color.black;
			m_btnMinus.gameObject.SetActive (false);
		}

		// Writes the bare number it is given. ResearchDetailScene passes the amount still left.
		m_txtAmount.text = count.ToString ();
	}

	/// <summary>
	/// Waits the given number of seconds through WaitForSeconds, then runs the callback. It runs on
	/// the button that started it, so StopAllCoroutines on that button cancels it.
	/// </summary>
	private static IEnumerator DelayedFunc(float delaySeconds, UnityAction callback)
	{
		yield return new WaitForSeconds (delaySeconds);
		
		callback ();
	}
}
