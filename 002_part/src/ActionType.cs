/// <summary>
/// What a TutorialAction does; TutorialAction.ExecuteAction switches on it.
/// </summary>
public enum ActionType
{
	ActionChangeStateOnClick,
	ActionChangeState,
	ActionEnable,
	ActionDisable,
	ActionDestroy,
	ActionCreate,
	ActionTranslate,
	ActionScale,
	ActionRotate,
	ActionFade,
	ActionBringIn,
	ActionDismiss,
	ActionSetText,
	ActionCallMethodOnTarget,
	ActionShowTip,
	ActionHideTip,
	ActionEnableShopItem,
	ActionSetTabOnShop,
	ActionDisablePanning,
	ActionProductionCompleted,
	ActionEnableRecipe,
	ActionHideBalloon,
	ActionShowBalloon,
	ActionChangeSpeed,
	ActionWaitCollectRewards
}
