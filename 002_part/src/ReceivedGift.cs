/*
 * Shows the gifts held by GServeRemoteUserManager and lets the player claim them. Populate must
 * run first: it takes the gift list, builds one row per gift from the _buttonReceivedGift prefab,
 * queues analytics and adds the coins into _sumRewards. ApplyGiftRewards then accepts each gift in
 * that list, grants the stored total, starts a gift-list refresh and closes the popup.
 */
using UnityEngine;
using System.Collections;

public class ReceivedGift : MonoBehaviour {

    public class Gift {
        public string _friend;
        public int _reward;
    }

    public SpriteText _title;
    public SpriteText _description;
    public UIScrollList _scrollList;
    public GameObject _buttonReceivedGift;

    private ArrayList _listGift;
    private Reward _sumRewards = new Reward(false);
    

    // Use this for initialization
    void Start () {
	}

    public void Populate() 
    {
        _listGift = GServeRemoteUserManager.Instance.GiftList;
        _scrollList.ClearList(true);
        // The total starts again at zero on every call, so opening the list twice does not double
        // the coins.
        _sumRewards = new Reward(false);

        string[] GAKeys = {"Total"};
        string[] GAValues = { _listGift.Count.ToString() };

        GameAnalytics.QueueLogEvent("TOTAL_GIFTS_RECEIVED", GAKeys, GAValues, GAKeys.Length);

        string[] GAKeysGift = { "Friend", "Value" };
        string[] GAValuesGift = new string[2];

        foreach (GServeGiftData data in _listGift)
        {
            GameObject go = Instantiate(_buttonReceivedGift) as GameObject;

            SpriteText friendName = go.transform.FindChild("FriendName").GetComponent<SpriteText>();
            friendName.Text = data.nickName;
            SpriteText reward = go.transform.FindChild("Reward").GetComponent<SpriteText>();
            reward.Text = data.softCurrencyQuantity.ToString() + " coins";
            
            GAValuesGift[0] = data.senderId.ToString();
            GAValuesGift[1] = data.softCurrencyQuantity.ToString();
    
            GameAnalytics.QueueSumValuesLogEvent("GIFT_RECEIVED", GAKeysGift, GAValuesGift, GAKeysGift.Length);

            // The quantity is cast to int and added up; gifts of 50 and 25 coins give 75 in the
            // description and in the reward.
            _sumRewards.SoftCurrency += (int)data.softCurrencyQuantity;

            _scrollList.AddItem(go);
            
        }
        _description.Text = "You had been gifted and received " + _sumRewards.SoftCurrency + " coins from these friends:";
    }

    public void ApplyGiftRewards()
    {
        foreach (GServeGiftData data in _listGift)
        {
            data.AcceptGift();  
        }
        // The reward granted is the total from the last Populate; the gifts are not summed again
        // here.
        GameManager.Instance.LocalPlayer.ApplyReward(_sumRewards);

        if (GServeRemoteUserManager.Instance != null)
        {
            // The refresh runs as a coroutine on this component, with NotifyUpdate passed as its
            // callback.
            StartCoroutine(GServeRemoteUserManager.Instance.UpdateGiftList(NotifyUpdate));
        }
        

        PopupManager.Instance.ClosePopup();
    }

    private void NotifyUpdate()
    {
    }
}
