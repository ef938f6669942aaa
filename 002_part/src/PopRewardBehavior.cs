/*
 * Shows the amounts a Reward carries and passes them to the local player. In placing mode,
 * PopRewards shows a short-lived summary panel and applies the reward at once. Otherwise it spawns
 * one tappable popup for each non-zero amount, pins each popup to an animated 3D object, and keeps
 * the popups in _rewards. A tap or the auto-collect timer sends a popup flying to its HUD counter,
 * and the reward is applied when that flight ends. Popups still pending are applied together when
 * the component is destroyed or the application is deactivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Actually, it's unique to pop ups
/// </summary>
[AddComponentMenu("Game/Pop Reward Behavior")]
public class PopRewardBehavior : MonoBehaviour {
	
	/// <summary>
	/// Popup prefabs for coin, XP and hard-currency rewards; AddReward expects each to carry a
	/// UICameraAnchor and a UIButton.
	/// </summary>
	public GameObject	_rewardCoinPrefab;
	public GameObject	_rewardXpPrefab;
	public GameObject	_rewardHcPrefab;
	
	/// <summary>
	/// 3D object that a popup is pinned to; AddReward plays a named jump clip on its animation
	/// component.
	/// </summary>
	public GameObject	_animPrefab;
	
	/// <summary>
	/// Panel shown instead of popups while placing; it needs a UICameraAnchor and the child paths
	/// Panel, Panel/MoneyFeedback and Panel/XPFeedback.
	/// </summary>
	public GameObject	_cycleFeedbackPrefab;
	public Transform	_cycleFeedbackAnchor;
	
	/// <summary>
	/// Seconds before AutoCollectReward sends all pending popups to the HUD, and seconds each
	/// flight to the HUD lasts.
	/// </summary>
	public float		_autoCollectTimeOutSeconds = 10;
	public float		_animTime = 0.1f;
	
	/// <summary>
	/// Amount of the bonus hard-currency popup, and its chance in percent, for each PopRewards call
	/// outside placing mode.
	/// </summary>
	public int		_randomHcReward = 1;
	public int		_randomHcRewardPercentage = 5;
	
	/// <summary>
	/// Popups spawned but not yet applied; entries leave in CompletionDelegate or ApplyRewards.
	/// </summary>
	List<GameObject>	_rewards = new List<GameObject>();
	
	void OnReward(Reward reward)
	{
		PopRewards(reward);
	}
	
	void Start()
	{
		// Need to apply the rewards if the application goes out,
		GameManager.Instance.ApplicationDeactivated += OnApplicationDeactivated;
	}
	
	/// <summary>
	/// Applies pending rewards before this object goes so they are not lost; the null check covers
	/// GameManager having been torn down first.
	/// </summary>
	void OnDestroy()
	{
		ApplyRewards();
		
		if(GameManager.Instance != null)
		{
			GameManager.Instance.ApplicationDeactivated -= OnApplicationDeactivated;
		}
	}
	
	// For City, Combat apply -> harvest and victory
	public void PopRewards(Reward reward)
	{
		// If placing something, apply the rewards and show the panel
		if(SceneManager.Instance.Placing)
		{
			// Placing mode: the reward is applied immediately and the panel only reports it,
			// hiding each label whose amount is zero.
			GameObject pop = Instantiate(_cycleFeedbackPrefab) as GameObject;
			
			// Get gold & xp
			GameObject moneyFeedback = pop.transform.Find("Panel/MoneyFeedback").gameObject;
			
			if(reward.SoftCurrency != 0)
			{
				SpriteText goldLabel = moneyFeedback.GetComponent<SpriteText>();
				goldLabel.Text = reward.SoftCurrency.ToString();	
			}
			else
			{
				moneyFeedback.SetActiveRecursively(false);
			}
			
			// Same for exp
			GameObject xpFeedback = pop.transform.FindChild("Panel/XPFeedback").gameObject;
			
			if(reward.Xp != 0)
			{
				SpriteText xpLabel = xpFeedback.GetComponent<SpriteText>();
				xpLabel.Text = reward.Xp.ToString();
			}
			else
			{
				xpFeedback.SetActiveRecursively(false);
			}
			
			// Set anchor
			UICameraAnchor anchor = pop.GetComponent<UICameraAnchor>();
			if(anchor == null)
			{
       			Debug.LogError("Missing camera anchor on cycle feeedback prefab", _cycleFeedbackPrefab);
			}
			   
			// Falls back to this object's transform when no feedback anchor is assigned.
			anchor.Anchor = _cycleFeedbackAnchor != null ? _cycleFeedbackAnchor : transform;
			
			// Do available animation
			GameObject panel = pop.transform.Find("Panel").gameObject;
			UIPanelBase panelBase = panel.GetComponent<UIPanelBase>();
			panelBase.BringIn();
			
			// New, collect it right away, 
			// passing it to the player
			GameManager.Instance.LocalPlayer.ApplyReward(reward);
			
			Destroy(pop, 2f);
		}
		else
		{
			// Add the reward now the city reward GUI too
			if(reward.SoftCurrency != 0)
			{
				AddRewardCoin(reward.SoftCurrency);
			}
			
			if(reward.Xp != 0)
			{
				AddRewardXP(reward.Xp);
			}
			
			// Random.Range with ints excludes the upper bound, so this yields 1 to 99; with the
			// default 5, values 1 to 5 pass, a 5 in 99 chance.
			int percentage = Random.Range(1, 100);
			if(percentage <= _randomHcRewardPercentage)
			{
				AddRewardHC(_randomHcReward);
			}
			   
			// Each call starts its own timer, and every timer sweeps all popups in _rewards at its
			// timeout, including ones spawned after it started.
			StartCoroutine(AutoCollectReward());
		}
	}
	
	// --- MESSAGES from scene manager ---
	public void OnScenePlacingStart()
	{
		// Hides only popups still anchored to their 3D object; a null anchor means the popup is
		// already flying to the HUD, and it keeps going.
		foreach(GameObject reward in _rewards)
		{
			UICameraAnchor anchor = reward.GetComponent<UICameraAnchor>();
			if(anchor.Anchor == null)
			{
				continue;
			}
			
			reward.active = false;
		}
	}
	
	public void OnScenePlacingEnd()
	{
		foreach(GameObject reward in _rewards)
		{
			UICameraAnchor anchor = reward.GetComponent<UICameraAnchor>();
			if(anchor.Anchor == null)
			{
				continue;
			}
			
			reward.active = true;
		}
	}
	
	// --------------------------
	
	public void AddReward(Reward reward, GameObject uiPrefab, string anim)
	{	
		// Spawn 3D Popup
		GameObject go = Instantiate(_animPrefab) as GameObject;
		// Parenting places the 3D object under this behavior, so it is destroyed along with it.
		go.transform.parent = transform;
		go.animation.Play(anim);
		
		// Spawn 2D Popup
		GameObject popup = Instantiate(uiPrefab) as GameObject;
		
		UICameraAnchor anchor = popup.GetComponent<UICameraAnchor>();
		if(anchor == null)
		{
       		Debug.LogError("Missing camera anchor on reward coin prefab", _rewardCoinPrefab);
		}
		
		// The 2D popup follows the 3D object through this anchor until GoToHud breaks the link.
		anchor.Anchor = go.transform;
		
		UIButton button = popup.GetComponent<UIButton>();
		if(button == null)
		{
       		Debug.LogError("Missing button on reward coin prefab", _rewardCoinPrefab);
		}
		
		// The button carries the Reward so GoToHud and ApplyRewards can recover it from the popup
		// alone.
		button.data = reward;
		button.AddInputDelegate(CollectReward);
		
		_rewards.Add(popup);
	}
	
	/// <summary>
	/// Each helper wraps one amount in a fresh Reward and picks the jump clip: coins JumpRight, XP
	/// JumpLeft, hard currency JumpUp.
	/// </summary>
	public void AddRewardCoin(int amount)
	{
		Reward reward = new Reward(false);
		reward.SoftCurrency = amount;
		AddReward(reward, _rewardCoinPrefab, "JumpRight");
	}
	
	public void AddRewardXP(int amount)
	{
		Reward reward = new Reward(false);
		reward.Xp = amount;
		AddReward(reward, _rewardXpPrefab, "JumpLeft");
	}
	
	public void AddRewardHC(int amount)
	{
		Reward reward = new Reward(false);
		reward.HardCurrency = amount;
		AddReward(reward, _rewardHcPrefab, "JumpUp");
	}
	
	// KEEP IN MIND THAT IF THE GO GETS REMOVED WHILE ANIMATING YOU ARE DOOMED!
	void GoToHud(GameObject go)
	{
		UIButton button = go.GetComponent<UIButton>();
		if(button == null)
		{
			Debug.LogError("Missing button", gameObject);
		}
		
		Reward reward = button.data as Reward;
		if(reward == null)
		{
			return;
		}
		
		UICameraAnchor anchor = go.GetComponent<UICameraAnchor>();
		// A null anchor marks a popup already sent to the HUD, so a tap followed by the
		// auto-collect timeout does not start a second flight.
		if(anchor.Anchor == null)
		{
			return;
		}
		
		// Remove input delegate
		button.RemoveInputDelegate(CollectReward);
		
		// Animate the target go to the given panel
		GameObject target = null;
		
		// The target is the counter for the first non-zero amount, checked in the order coins, XP,
		// hard currency.
		if(reward.SoftCurrency != 0)
		{
			target = HudManager.Instance.CoinsObject;
		}
		else if(reward.Xp != 0)
		{
			target = HudManager.Instance.XpObject;
		}
		else if(reward.HardCurrency != 0)
		{
			target = HudManager.Instance.HcObject;
		}
		
		if(target == null)
		{
			Debug.LogError("Invalid target hud");
		}
		
		// Huge hack make it disapear, and do not move...
		Destroy(anchor.Anchor.gameObject);
		anchor.Anchor = null;
		
		// Moves the popup from where it is to the HUD counter over _animTime; the reward rides on
		// anim.Data so CompletionDelegate can apply it at the end.
		AnimatePosition anim = AnimatePosition.Do(go, EZAnimation.ANIM_MODE.To, target.transform.position, EZAnimation.linear, _animTime, 0.0f, null, CompletionDelegate);
		anim.Data = reward;
	}
	
	void CollectReward(ref POINTER_INFO ptr)
	{
		if(ptr.targetObj == null)
		{
			return;
		}
		
		// Only a tap collects; other pointer events on the button are ignored.
		if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
		{
			return;
		}
		
		GoToHud(ptr.targetObj.gameObject);
	}
	
	void CompletionDelegate(EZAnimation anim)
	{
		GameObject go = (GameObject)anim.GetSubject();
		_rewards.Remove(go);
		
		Reward reward = anim.Data as Reward;
		if(reward != null)
		{
			GameManager.Instance.LocalPlayer.ApplyReward(reward);
		}
		
		// The tutorial is told only once the last pending popup has landed, and it receives this
		// object's name.
		if(TutorialManager.Instance.RunningTutorial && _rewards.Count == 0)
		{
			TutorialManager.Instance.CheckWaitColletRewards(gameObject.name);
		}
		
		Destroy(go);
	}
	
	IEnumerator AutoCollectReward()
	{
		yield return new WaitForSeconds(_autoCollectTimeOutSeconds);
		
		// GoToHud never changes _rewards, so iterating the list here is unaffected; each popup is
		// removed later in CompletionDelegate, and the button's click sound plays as if it had
		// been tapped.
		foreach(GameObject go in _rewards)
		{
			GoToHud(go);
			
			UIButton button = go.GetComponent<UIButton>();
			if(button.soundOnClick != null && GameManager.Instance.SFXEnabled)
			{
				AudioSource.PlayClipAtPoint(button.soundOnClick, Camera.main.transform.position);
			}
		}
	}
	
	void ApplyRewards()
	{
		if(GameManager.Instance == null)
		{
			return;
		}
		
		foreach(GameObject go in _rewards)
		{
	        UIButton button = go.GetComponent<UIButton>();
	        // Every popup whose button holds data is applied and destroyed, including ones already
	        // flying to the HUD, before the list is cleared.
	        if(button.Data != null)
	        {
	            Reward reward = button.Data as Reward;
	            if(reward != null)
	            {
	                GameManager.Instance.LocalPlayer.ApplyReward(reward);
	            }
	            
	            Destroy(go);
	        }
		}
		
		_rewards.Clear();
	}
	
	void OnApplicationDeactivated(object sender, System.EventArgs args)
	{
		ApplyRewards();
	}
}
