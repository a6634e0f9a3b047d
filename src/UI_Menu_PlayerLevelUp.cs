/*
 * Runs the level-up panel. It fills in the old and new level numbers and stat values, then plays a
 * list of reveal stages in order. OnShowStarted resets every stage and disables the OK button if
 * any stage controls it. OnShowComplete sets allowAnimations, and from then on Update advances the
 * stages each frame. A START stage begins counting its delay as soon as the loop reaches it, while
 * an END stage waits for the stage before it to finish.
 */
using UnityEngine;
using FenleLio.UI;
using System.Collections.Generic;
using TMPro;
using FenleLio.TextLocalization;
using UnityEngine.UI;
using System;

public class UI_Menu_PlayerLevelUp : UI_PanelBase
{
	/// <summary>
	/// One stage of the reveal. tempDelay adds up frame time once the stage is reached, and
	/// hasPlayed marks that its animation and particles have been started.
	/// </summary>
	[Serializable]
	public class AnimationInfo
	{
		public string animationName;
		public AnimationManager animManager;
		public TriggerEvent triggerEvent;
		public float delay;
		public List<ParticleSystem> particles = new List<ParticleSystem>();
		public bool enableOkButton;
		public bool loopAnim;

		[NonSerialized]
		public float tempDelay;

		[NonSerialized]
		public bool hasPlayed;
	}

	/// <summary>
	/// START stages count their delay as soon as they are reached. END stages first wait for the
	/// previous list entry to have played, stopped animating and lost all live particles.
	/// </summary>
	public enum TriggerEvent
	{
		START,
		END
	}

	public class PanelSetup : PanelSetupBase
	{
		public string data;

		public PanelSetup(string data)
		{
			this.data = data;
		}
	}

	public string hideAnimation;
	public AnimationManager anim;
	public TextMeshProUGUI header;
	public TextMeshProUGUI levelText;
	public TextMeshProUGUI newLevelText;
	public List<AnimationInfo> anims = new List<AnimationInfo>();
	public TextMeshProUGUI damageBonusValue;
	public TextMeshProUGUI defenceBonusValue;
	public TextMeshProUGUI hpBonusValue;
	public TextMeshProUGUI damageNewValue;
	public TextMeshProUGUI defenceNewValue;
	public TextMeshProUGUI hpNewValue;
	public UI_Button okButton;
	public Color normalColor = Color.white;
	public Color plusValue = new Color(0.2f,1,0.15f,1);

	public Action onCompleteHide = null;

	/// <summary>
	/// Stays false while the panel is showing, so Update starts no stage before OnShowComplete.
	/// </summary>
	bool allowAnimations;
	public override void SetupPanel(PanelSetupBase panelData)
	{
		var data = panelData as PanelSetup;
		if (data == null)
		{
			Debug.LogError("Trying to setup panel with incorrect PanelSetup");
			return;
		}
	}

	public override void OnShowStarted()
	{
		header.text =  "<b>" +  Localizer.GetString("Menu_LevelUp_Congratulations", TextType.SwipeFighters) + "</b>";

		// The stat vector is read as x = HP, y = defence, z = damage by the assignments below.
		// Level minus one gives the values before the level-up.
		var oldLvlValue = PlayFabHandler.instance.balancing.GetPlayerStats(GameData.GetInstance().playerData.level - 1);
		var newLvlValue = PlayFabHandler.instance.balancing.GetPlayerStats(GameData.GetInstance().playerData.level);

		var normalColorhtml = ColorUtility.ToHtmlStringRGBA(normalColor);
		var plusValueHtml = ColorUtility.ToHtmlStringRGBA(plusValue);

		damageBonusValue.text = (oldLvlValue.z.ToString("0")).ToBoldString();
		defenceBonusValue.text = (oldLvlValue.y.ToString("0")).ToBoldString();
		hpBonusValue.text = (oldLvlValue.x.ToString("0")).ToBoldString();
		
		damageNewValue.text =  (newLvlValue.z.ToString("0")).ToBoldString();
		defenceNewValue.text = (newLvlValue.y.ToString("0")).ToBoldString();
		hpNewValue.text = (newLvlValue.x.ToString("0")).ToBoldString();

		levelText.text =	(GameData.GetInstance().playerData.level - 1).ToString();
		newLevelText.text = (GameData.GetInstance().playerData.level).ToString();

		anim.PlayAnim(hideAnimation);

		allowAnimations = false;

		// Resets each stage so a second showing replays from scratch. Timers and flags are
		// cleared, the animation is rewound to frame 0, and particles are stopped and cleared.
		for (int i = anims.Count - 1; i >= 0; i--)
		{
			anims[i].tempDelay = 0;
			anims[i].hasPlayed = false;

			if (anims[i].enableOkButton)
				okButton.interactable = false;

			if (anims[i].animManager != null && !string.IsNullOrEmpty(anims[i].animationName))
			{
				anims[i].animManager.SetAnimationFrame(anims[i].animManager.GetAnimId(anims[i].animationName, false, false), 0);
			}

			for (int j = 0; j < anims[i].particles.Count; j++)
			{
				anims[i].particles[j].Stop();
				anims[i].particles[j].Clear();
			}
		}
	}

	public override void OnShowComplete()
	{
		allowAnimations = true;
		anim.Stop();
	}

	public override void OnHideStarted()
	{
	}

	public override void OnHideComplete()
	{
		// The callback is cleared before it is invoked, so it runs once and may set a new callback
		// itself.
		if(onCompleteHide != null)
		{
			var action = onCompleteHide;
			onCompleteHide = null;
			action();
		}
	}


	public void Update()
	{
		if(allowAnimations)
		{
			// Stages run in list order. A START stage that is still waiting does not block the
			// loop, so consecutive START stages count their delays in parallel.
			for (int i = 0; i < anims.Count; i++)
			{
				if (anims[i].hasPlayed)
					continue;

				if (anims[i].triggerEvent == TriggerEvent.END)
				{
					bool animHasFinished = false;
					bool particlesHasFinished = false;

					if (anims[i - 1].animManager != null)
					{
						if (!anims[i - 1].animManager.IsPlaying())
							animHasFinished = true;
					}
					else
						animHasFinished = true;
					
					if (anims[i - 1].particles.Count > 0)
					{
						bool alive = false;

						for (int j = 0; j < anims[i - 1].particles.Count; j++)
						{
							if (anims[i - 1].particles[j].IsAlive())
							{
								alive = true;
								break;
							}
						}

						if (!alive)
							particlesHasFinished = true;
					}
					else
						particlesHasFinished = true;
					

					// The previous stage is done only when it has played, its animation has stopped
					// and none of its particles is alive.
					if (!anims[i - 1].hasPlayed || !animHasFinished || !particlesHasFinished)
						break;
					
				}
				
				anims[i].tempDelay += Time.deltaTime;

				// The OK button turns back on as soon as its stage is reached, before that stage's
				// delay runs out.
				if (anims[i].enableOkButton)
					okButton.interactable = true;

				// The comparison is strict, so with delay 0.5 and 0.2 s frames the stage fires on
				// the third frame, at 0.6.
				if (anims[i].tempDelay > anims[i].delay)
				{
					anims[i].hasPlayed = true;

					if (anims[i].animManager != null)
					{
						if (anims[i].loopAnim)
							anims[i].animManager.PlayLoop(anims[i].animationName);
						else
							anims[i].animManager.PlayAnim(anims[i].animationName);
					}
				
					for (int j = 0; j < anims[i].particles.Count; j++)
					{
						anims[i].particles[j].Play();
					}
				}

			}
		}
			
	}

	public void ClickedClose()
	{
		CanvasController.ReturnToPreviousPanel();
	}
}
