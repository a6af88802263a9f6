/*
 * Drives a popup with two tabs: a daily login reward strip and a mailbox holding global and
 * personal mail. Init removes expired mail, sets the unread icons, builds the mail rows and opens
 * the daily tab. Clicking a row stores the mail in currenEmail or currenGlobalEmail, and its row
 * in currenTransform. The claim button then reads that selection to grant items and mark the mail
 * claimed. Global mail is marked by appending its key to the player's '|'-joined key string, and
 * personal mail by stamping ReceiveTime. Closing the window, or claiming the daily reward, hides
 * it and runs the callback given to Init.
 */
using Assets.PeltaLor.Analysis;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using Framework.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
	public class EmailController : MonoBehaviour
	{
		private Transform dailyGift, email;
		private Transform dailyPanel, emailPanel;
		private Text textTitle, textTime, textContent, textDate, textStr;
		private Button claimButton;
		private Transform rewardPanel;
		private GameObject dailyImage, emailImage;

		/// <summary>
		/// This is the selected mail. After a row click, only one of currenEmail and
		/// currenGlobalEmail is non-null, and OnClaimBtnClick branches on which one is set.
		/// </summary>
		private Email currenEmail;
		private GlobalEmail currenGlobalEmail;
		/// <summary>
		/// Row of the selected mail, kept so the next selection can restore its background and a
		/// claim can switch its ball icon to open. It stays null until the first row click.
		/// </summary>
		private Transform currenTransform;

		private List<DailyLogin> datas;
		private List<Email> emails;
		private List<GlobalEmail> globalEmails;

		private Sprite emailBgL;
		private Sprite emailBgU;
		private Sprite emailOpen;
		private Sprite emailClose;
		/// <summary>
		/// Reward icon sizes. The daily strip uses them as they are, while the mail reward slots
		/// divide them by 1.5, so 100x140 becomes about 66.7x93.3.
		/// </summary>
		private Vector2 cardSize;
		private Vector2 goldSize;

		private GameObject dailyIcon;
		private GameObject emailIcon;

		private GameObject emailPrefab;

		private Action callback;

		/// <summary>
		/// A list row before it is built. id is the index into globalEmails or emails, and Type
		/// becomes the row's GameObject name, which the click handlers later look up under
		/// emailPanel.
		/// </summary>
		struct EmailStruct
		{
			public int id;
			public string Name;
			public string SendTime;
			public string Type;

			public Action<int> OnClickAction;

			public EmailStruct(int inId, GlobalEmail inEmail, Action<int> inOnClickAction)
			{
				id = inId;
				Name = inEmail.Name;
				SendTime = inEmail.SendTime;
				OnClickAction = inOnClickAction;
				// The prefix keeps a global row and a personal row with the same index apart, such
				// as Global_0 and Email_0.
				Type = "Global_" + inId;
			}

			public EmailStruct(int inId, Email inEmail, Action<int> inOnClickAction)
			{
				id = inId;
				Name = inEmail.Name;
				SendTime = inEmail.SendTime;
				OnClickAction = inOnClickAction;
				Type = "Email_" + inId;
			}
		}

		/// <summary>
		/// Caches child objects by hierarchy path and loads the sprites once. If a path is missing,
		/// Find returns null and the chained call after it throws.
		/// </summary>
		void Awake()
		{
			dailyGift = transform.Find("animator/root/DailyGift");
			email = transform.Find("animator/root/Email");
			dailyImage = transform.Find("animator/root/Image_select1").gameObject;
			emailImage = transform.Find("animator/root/Image_select2").gameObject;
			dailyPanel = dailyGift.Find("Panel");
			emailPanel = email.Find("EmailScroll/Panel");
			textDate = dailyGift.Find("Text_date").GetComponent<Text>();
			textStr = dailyGift.Find("Text_str").GetComponent<Text>();
			textTitle = email.Find("Email_content/Text_title").GetComponent<Text>();
			textTime = email.Find("Email_content/Text_time").GetComponent<Text>();
			textContent = email.Find("Email_content/Panel/Text_content").GetComponent<Text>();
			rewardPanel = email.Find("Email_content/reward_panel");
			claimButton = email.Find("Email_content/Button").GetComponent<Button>();
			// Wired once here, the button acts on whatever mail the last row click selected.
			claimButton.onClick.AddListener(OnClaimBtnClick);
			dailyIcon = transform.Find("animator/root/dailyMsg").gameObject;
			emailIcon = transform.Find("animator/root/emailMsg").gameObject;

			emailBgL = Resources.Load("Texture/UI/email_bg_select", typeof(Sprite)) as Sprite;
			emailBgU = Resources.Load("Texture/UI/email_bg_u", typeof(Sprite)) as Sprite;
			emailOpen = Resources.Load("Texture/UI/email_open", typeof(Sprite)) as Sprite;
			emailClose = Resources.Load("Texture/UI/email_close", typeof(Sprite)) as Sprite;

			InitEvent();
			cardSize = new Vector2(100, 140);
			goldSize = new Vector2(100, 96);
			emailPrefab = Resources.Load("prefab/Item_Email") as GameObject;
		}

		/// <summary>
		/// Order matters. The daily icon, shown whenever the last claim was not today, is set before
		/// EmailWind reads it, and EmailWind sets the email icon before anything reads it.
		/// </summary>
		public void Init(Action emailcallback)
		{
			callback = emailcallback;
			// Expired mail is removed before the icons and rows are built, so removed entries
			// neither light the icon nor get a row.
			DeleteEmails();
			dailyIcon.SetActive(!TimeUtil.IsSameDay(Player.Instance.DailyTime));
			EmailWind();
			InitEmailPanel();
			// The daily tab is shown first, which also fills the daily strip.
			OnTabClick(1);
		}

		/// <summary>
		/// Sets the unread-mail icon. Global mail counts as claimed when its EmailKey is one of the
		/// '|'-separated keys in the player's joined key string. Personal mail counts as claimed
		/// once ReceiveTime is set. The top-bar email icon is cleared only when both the email icon
		/// and the daily icon are off.
		/// </summary>
		private void EmailWind()
		{
			// Global mail is checked first, and the method returns on the first unclaimed one, so
			// personal mail is read only when every global mail is claimed.
			bool isAllReceived = true;
			globalEmails = DynamicData.GetInstance().GetGlobalEmails();
			for (int i = 0; i < globalEmails.Count; ++i)
			{
				if (!Player.Instance.HasEmailKey(globalEmails[i].EmailKey))
				{
					isAllReceived = false;
					break;
				}
			}

			if (!isAllReceived)
			{
				emailIcon.SetActive(true);
				return;
			}

			emails = DynamicData.GetInstance().GetEmailDatas();
			for (int j = 0; j < emails.Count; ++j)
			{
				if (emails[j].ReceiveTime == null || emails[j].ReceiveTime.Equals(string.Empty))
				{
					isAllReceived = false;
					break;
				}
			}

			if (!isAllReceived)
			{
				emailIcon.SetActive(true);
			}
			else
			{
				emailIcon.SetActive(false);
				// This runs again after each claim, so claiming the last unclaimed mail clears the
				// top-bar icon when no daily reward is pending.
				if (!dailyIcon.activeSelf)
					MainFrontController.Instance.SetTopIconActive((int)Constants.TopItem.Mail, false);
			}
		}

		/// <summary>
		/// Deletes personal mail claimed more than seven days ago and global mail whose EndTime
		/// timestamp has passed, then reloads the email data. A non-numeric ReceiveTime makes
		/// long.Parse throw, while a non-numeric EndTime is skipped by TryParse.
		/// </summary>
		void DeleteEmails()
		{
			emails = DynamicData.GetInstance().GetEmailDatas();
			globalEmails = DynamicData.GetInstance().GetGlobalEmails();
			Debug.Log("globalEmails:" + globalEmails.Count);
			Debug.Log("emails:" + emails.Count);
			if (emails != null && emails.Count > 0)
			{
				for (int i = 0; i < emails.Count; ++i)
				{
					if (emails[i].ReceiveTime != null && !emails[i].ReceiveTime.Equals(string.Empty))
					{
						// The cutoff is taken from the current time. A mail claimed eight days ago
						// has a ReceiveTime below it and is deleted, while one claimed six days
						// ago stays.
						long beforeSevenDaysTime = TimeUtil.GetTimeStampByDate(DateTime.Now.AddDays(-7.0));
						if (beforeSevenDaysTime > long.Parse(emails[i].ReceiveTime))
						{
							Debug.Log("deleteEmails presonal");
							DynamicData.GetInstance().Delete(emails[i]);
						}
					}
				}
			}

			if (globalEmails != null && globalEmails.Count > 0)
			{
				for (int i = 0; i < globalEmails.Count; ++i)
				{
					if (globalEmails[i].EndTime == null || globalEmails[i].EndTime.Equals(string.Empty))
					{
						continue;
					}

					long endTime;
					if(long.TryParse(globalEmails[i].EndTime, out endTime))
					{
						Debug.Log("globalEmails[i].EndTime:" + endTime);
						if (TimeUtil.GetTimeStamp() > endTime)
						{
							Debug.Log("deleteEmails global");
							RemoveUnusedEmail(globalEmails[i]);
						}
					}
					
				}
			}

			DynamicData.GetInstance().ReloadEmails();
		}

		/// <summary>
		/// Deletes the global mail and removes its key, as a whole entry, from the '|'-joined
		/// claimed-key string, and trims the separators left at either end. For example, "a|b|c"
		/// with "b" removed gives "a|c", and with "a" removed "|b|c", then "b|c".
		/// </summary>
		private void RemoveUnusedEmail(GlobalEmail inEmail)
		{
			DynamicData.GetInstance().Delete(inEmail);
			if(inEmail.EmailKey != null && Player.Instance.HasEmailKey(inEmail.EmailKey))
			{
				string keys = Player.Instance.EmailKey;
				Debug.Log(keys);
				keys = ("|" + keys + "|").Replace("|" + inEmail.EmailKey + "|", "|").TrimEnd('|');
				// TrimEnd has already removed trailing separators, so this loop strips only the
				// leading one left when the first key is removed. Removing the only key, as in
				// "a", gives "|" and then "" after TrimEnd, so the loop does not run.
				while (keys.Length > 0 && keys[0].Equals('|'))
				{
					keys = keys.Remove(0, 1);
				}
				Player.Instance.EmailKey = keys;
				Debug.Log(keys);
			}
		}
		
		/// <summary>
		/// Tab value 1 shows the daily tab and any other value shows the mail tab.
		/// </summary>
		private void InitEvent()
		{
			transform.Find("animator/root/Tab_daily").GetComponent<Button>().onClick.AddListener(() => { OnTabClick(1); });
			transform.Find("animator/root/Tab_email").GetComponent<Button>().onClick.AddListener(() => { OnTabClick(2); });
			transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
		}

		public void OnTabClick(int tab)
		{
			if (tab == 1)
			{
				// Switching off and then on puts everything under the daily tab, including the day
				// Animators, through a disable and an enable each time the tab is chosen.
				dailyGift.gameObject.SetActive(false);
				dailyGift.gameObject.SetActive(true);
				email.gameObject.SetActive(false);
				dailyImage.SetActive(true);
				emailImage.SetActive(false);
				// Rebuilt on every switch to the daily tab, so it reflects DailyId and DailyTime
				// after a claim.
				InitDailyPanel();
			}
			else
			{
				dailyGift.gameObject.SetActive(false);
				email.gameObject.SetActive(true);
				dailyImage.SetActive(false);
				emailImage.SetActive(true);
			}
		}

		/// <summary>
		/// Rebuilds the mail list with unclaimed rows first, then claimed rows, each group in
		/// global-then-personal order. The detail pane is reset to an empty state with no claim
		/// button until a row is clicked.
		/// </summary>
		private void InitEmailPanel()
		{
			Utility.clearPanel(emailPanel);
			textContent.text = "Empty";
			textTime.text = string.Empty;
			textTitle.text = string.Empty;
			claimButton.gameObject.SetActive(false);
			rewardPanel.gameObject.SetActive(false);
			globalEmails = DynamicData.GetInstance().GetGlobalEmails();
			emails = DynamicData.GetInstance().GetEmailDatas();

			int globalCount = globalEmails.Count;
			int personalCount = emails.Count;
			int totalCount = globalCount + personalCount;
			// Capacity is the total count, so neither list grows; each mail lands in exactly one
			// of them.
			List<EmailStruct> notClaimedList = new List<EmailStruct>(totalCount);
			List<EmailStruct> claimedList = new List<EmailStruct>(totalCount);

			for (int i = 0; i < globalCount; ++i)
			{
				// Matches whole '|'-separated keys, so a key that is only part of another claimed key
				// reads as not claimed.
				if (Player.Instance.HasEmailKey(globalEmails[i].EmailKey))
				{
					claimedList.Add(new EmailStruct(i, globalEmails[i], OnGlobalEmailClick));
				}
				else
				{
					notClaimedList.Add(new EmailStruct(i, globalEmails[i], OnGlobalEmailClick));
				}
			}

			for (int j = 0;j<personalCount;++j)
			{
				if (string.IsNullOrEmpty(emails[j].ReceiveTime))
				{
					notClaimedList.Add(new EmailStruct(j, emails[j], OnEmailClick));
				}
				else
				{
					claimedList.Add(new EmailStruct(j, emails[j], OnEmailClick));
				}
			}

			for (int i = 0; i < notClaimedList.Count; ++i)
			{
				int index = notClaimedList[i].id;
				var item = Instantiate(emailPrefab);
				item.name = notClaimedList[i].Type;
				var trans = item.transform;
				trans.SetParent(emailPanel, false);
				trans.Find("Text_title").GetComponent<Text>().text = notClaimedList[i].Name;
				// SendTime is parsed as a timestamp, so a non-numeric value makes long.Parse throw
				// and stops the build.
				trans.Find("Text_time").GetComponent<Text>().text = TimeUtil.ConvertLongToDateTime(long.Parse(notClaimedList[i].SendTime)).ToString("yyyy-MM-dd");
				trans.Find("Image_ball").GetComponent<Image>().sprite = emailClose;
				// index and action are locals declared inside the loop body, so each lambda
				// captures its own row's values rather than the shared loop variable.
				Action<int> action = notClaimedList[i].OnClickAction;
				trans.GetComponent<Button>().onClick.AddListener(() => { MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick); action.Invoke(index); });
			}

			for (int i = 0; i < claimedList.Count; ++i)
			{
				int index = claimedList[i].id;
				GameObject item = Instantiate(emailPrefab);
				item.name = claimedList[i].Type;
				var trans = item.transform;
				trans.SetParent(emailPanel, false);
				trans.Find("Text_title").GetComponent<Text>().text = claimedList[i].Name;
				trans.Find("Text_time").GetComponent<Text>().text = TimeUtil.ConvertLongToDateTime(long.Parse(claimedList[i].SendTime)).ToString("yyyy-MM-dd");
				trans.Find("Image_ball").GetComponent<Image>().sprite = emailOpen;
				Action<int> action = claimedList[i].OnClickAction;
				trans.GetComponent<Button>().onClick.AddListener(() => { MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick); action.Invoke(index); });
			}

			Vector2 size = emailPanel.GetComponent<RectTransform>().sizeDelta;
			// The height is 140 per mail, so 3 global and 2 personal mails give 700.
			size.y = (emails.Count + globalEmails.Count) * 140;
			emailPanel.GetComponent<RectTransform>().sizeDelta = size;
		}

		/// <summary>
		/// Highlights the clicked row and restores the previous row's background, then fills the
		/// detail pane and reward slots. index is a position in globalEmails and must still match
		/// the rows built by InitEmailPanel.
		/// </summary>
		void OnGlobalEmailClick(int index)
		{
			if (currenTransform == null)
			{
				currenTransform = emailPanel.Find("Global_" + index);
				currenTransform.Find("bg").GetComponent<Image>().sprite = emailBgL;
			}
			else
			{
				currenTransform.Find("bg").GetComponent<Image>().sprite = emailBgU;
				currenTransform = emailPanel.Find("Global_" + index);
				currenTransform.Find("bg").GetComponent<Image>().sprite = emailBgL;
			}

			currenGlobalEmail = globalEmails[index];
			// Clearing the other selection makes OnClaimBtnClick take the global branch.
			currenEmail = null;

			if(Player.Instance.HasEmailKey(currenGlobalEmail.EmailKey))
			{
				claimButton.gameObject.SetActive(false);
			}
			else
			{
				claimButton.gameObject.SetActive(true);
			}
			textTitle.text = currenGlobalEmail.Name;
			// The detail pane shows only the time of day, while the row shows the date.
			textTime.text = TimeUtil.ConvertLongToDateTime(long.Parse(currenGlobalEmail.SendTime)).ToString("HH:mm:ss");
			rewardPanel.gameObject.SetActive(true);
			textContent.text = currenGlobalEmail.Description;
			// These empty arrays hide every reward slot when the mail carries no items.
			string[] ids = new string[] { };
			string[] nums = new string[] { };
			if (currenGlobalEmail.ItemID != null && !currenGlobalEmail.ItemID.Equals(string.Empty))
			{
				ids = currenGlobalEmail.ItemID.Split('|');
				// ItemNum is split only when ItemID is set, and InitRewardItems reads it at the
				// same positions as ItemID.
				nums = currenGlobalEmail.ItemNum.Split('|');
			}
			InitRewardItems(ids, nums);

		}

		/// <summary>
		/// Fills the fixed reward slots under rewardPanel in order, so slot i shows the i-th id and
		/// count. Slots beyond the number of ids are hidden, and ids beyond the number of slots are
		/// not shown.
		/// </summary>
		void InitRewardItems(string[] rewardId,string[] rewardNum)
		{
			for (int i = 0; i < rewardPanel.childCount; i++)
			{
				if (i < rewardId.Length)
				{
					rewardPanel.GetChild(i).gameObject.SetActive(true);
					Item item = StaticData.GetInstance().GetItemById(int.Parse(rewardId[i]));
					rewardPanel.GetChild(i).Find("Text").GetComponent<Text>().text = rewardNum[i];
					int id = int.Parse(rewardId[i]);
					// These ids take their icon from Texture/Card at the card size, and all other
					// ids take it from Texture/UI at the gold size. InitDailyPanel uses the same
					// test.
					if (id == 20300001 || id == 20300002 || id >= 20500001)
					{
						rewardPanel.GetChild(i).Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/Card/" + item.Icon, typeof(Sprite)) as Sprite;
						rewardPanel.GetChild(i).Find("Image").GetComponent<RectTransform>().sizeDelta = cardSize / 1.5f;
					}
					else
					{
						rewardPanel.GetChild(i).Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
						rewardPanel.GetChild(i).Find("Image").GetComponent<RectTransform>().sizeDelta = goldSize / 1.5f;
					}
				}
				else
				{
					rewardPanel.GetChild(i).gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Does the same row highlight and detail fill as OnGlobalEmailClick, but for personal
		/// mail; the claim button shows while ReceiveTime is empty.
		/// </summary>
		void OnEmailClick(int index)
		{
			if (currenTransform == null)
			{
				currenTransform = emailPanel.Find("Email_" + index);
				currenTransform.Find("bg").GetComponent<Image>().sprite = emailBgL;
			}
			else
			{
				currenTransform.Find("bg").GetComponent<Image>().sprite = emailBgU;
				currenTransform = emailPanel.Find("Email_" + index);
				currenTransform.Find("bg").GetComponent<Image>().sprite = emailBgL;
			}

			currenEmail = emails[index];
			currenGlobalEmail = null;

			if (currenEmail.ReceiveTime == null || currenEmail.ReceiveTime.Equals(string.Empty))
			{
				claimButton.gameObject.SetActive(true);
			}
			else
			{
				claimButton.gameObject.SetActive(false);
			}
			textTitle.text = currenEmail.Name;
			textTime.text = TimeUtil.ConvertLongToDateTime(long.Parse(currenEmail.SendTime)).ToString("HH:mm:ss");
			rewardPanel.gameObject.SetActive(true);
			textContent.text = currenEmail.Description;
			string[] ids = new string[] { };
			string[] nums = new string[] { };
			if (currenEmail.ItemID != null && !currenEmail.ItemID.Equals(string.Empty))
			{
				ids = currenEmail.ItemID.Split('|');
				nums = currenEmail.ItemNum.Split('|');
			}

			InitRewardItems(ids, nums);
		}

		/// <summary>
		/// Fills one slot per daily login entry, up to the number of child slots, with an icon,
		/// label, click handler and a claimed or pending look. Player.DailyId is the 1-based day to
		/// claim next, and isSameDay tells whether today's claim is already done.
		/// </summary>
		public void InitDailyPanel()
		{
			textDate.text = DateTime.Now.ToString("dddd");
			textStr.text = StaticData.GetInstance().GetGameStringsByIndex(PlayerPrefs.GetInt("GameStringIndex", 0)).Content;
			datas = DynamicData.GetInstance().GetDailyLogins();
			// With no daily entries, the slots keep whatever they showed before.
			if (datas == null || datas.Count == 0) return;

			bool isSameDay = TimeUtil.IsSameDay(Player.Instance.DailyTime);
			for (int i = 0; i < dailyPanel.childCount; i++)
			{
				if (datas.Count > i)
				{
					int index = i;
					Item item = StaticData.GetInstance().GetItemById(datas[i].ItemID);
					Transform trans = dailyPanel.GetChild(i);
					Animator anim = trans.GetComponent<Animator>();

					trans.Find("Text").GetComponent<Text>().text = "DAY " + (i + 1);
					// Old listeners are removed because this runs on every daily tab switch;
					// without this, each visit would add another handler.
					trans.GetComponent<Button>().onClick.RemoveAllListeners();
					trans.GetComponent<Button>().onClick.AddListener(() => { OnDailyClick(index, item); });

					if (datas[i].ItemID == 20300001 || datas[i].ItemID == 20300002 || datas[i].ItemID >= 20500001)
					{
						trans.Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/Card/" + item.Icon, typeof(Sprite)) as Sprite;
						trans.Find("Image").GetComponent<RectTransform>().sizeDelta = cardSize;
					}
					else
					{
						trans.Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
						trans.Find("Image").GetComponent<RectTransform>().sizeDelta = goldSize;
					}

					// Ids below 20300000 show a count plus a name. Ids strictly between 20300000
					// and 20500000 show a card label with the count. All others fall to the last
					// branch, whose card label shows the name alone.
					if (datas[i].ItemID < 20300000)
					{
						trans.Find("Text_count").gameObject.SetActive(true);
						trans.Find("Text_card").gameObject.SetActive(false);
						trans.Find("Text_count").GetComponent<Text>().text = datas[i].ItemNum + string.Empty;
						trans.Find("Text_count/Text (2)").GetComponent<Text>().text = datas[i].ItemName;
					}
					else if (datas[i].ItemID < 20500000 && datas[i].ItemID > 20300000)
					{
						trans.Find("Text_count").gameObject.SetActive(false);
						trans.Find("Text_card").gameObject.SetActive(true);
						trans.Find("Text_card").GetComponent<Text>().text = datas[i].ItemNum + " " + datas[i].ItemName;
					}
					else
					{
						trans.Find("Text_count").gameObject.SetActive(false);
						trans.Find("Text_card").gameObject.SetActive(true);
						trans.Find("Text_card").GetComponent<Text>().text = datas[i].ItemName;
					}

					// Once today's claim is done, DailyId already points past it. After claiming
					// day 3, DailyId is 4, so days 1 to 3 get the check, day 3 alone stays
					// uncovered, and days 4 onward get state 1.
					if (isSameDay)
					{
						if (Player.Instance.DailyId <= i + 1)
						{
							trans.Find("Image_check").gameObject.SetActive(false);
							trans.Find("bg_cover").gameObject.SetActive(false);
							// SetInteger is skipped while the Animator is not initialized.
							if (anim.isInitialized)
								anim.SetInteger("state", 1);
						}
						else
						{
							if (anim.isInitialized)
								anim.SetInteger("state", 4);
							trans.Find("Image_check").gameObject.SetActive(true);
							if (Player.Instance.DailyId - 1 == i + 1)
								trans.Find("bg_cover").gameObject.SetActive(false);
							else
								trans.Find("bg_cover").gameObject.SetActive(true);
						}
					}
					else
					{
						// When today is not yet claimed, the slot equal to DailyId gets state 2.
						// With DailyId 2, day 1 is checked and covered, day 2 gets state 2, and
						// days 3 onward get state 1.
						if (Player.Instance.DailyId <= i + 1)
						{
							trans.Find("Image_check").gameObject.SetActive(false);
							trans.Find("bg_cover").gameObject.SetActive(false);
							if (Player.Instance.DailyId == i + 1)
							{
								if (anim.isInitialized)
									anim.SetInteger("state", 2);
							}
							else
							{
								if (anim.isInitialized)
									anim.SetInteger("state", 1);
							}
						}
						else
						{
							if (anim.isInitialized)
								anim.SetInteger("state", 4);
							trans.Find("Image_check").gameObject.SetActive(true);
							trans.Find("bg_cover").gameObject.SetActive(true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Allows a claim when the last claim fell on a different day of the month, or at least a
		/// whole day earlier. A claim at 23:00 followed by a click at 01:00 the next day differs in
		/// Day, so it passes. A missing or unparsable DailyTime leaves preTime at 0 and counts as a
		/// first claim.
		/// </summary>
		void OnDailyClick(int index, Item item)
		{
			long preTime;
			long.TryParse(Player.Instance.DailyTime, out preTime);
			DateTime preDateTime = TimeUtil.ConvertLongToDateTime(preTime);
			if (preTime > 0)
			{
				if (DateTime.Now.Day != preDateTime.Day || (DateTime.Now - preDateTime).Days >= 1)
				{
					ReceiveDailyGift(index, item);
				}
			}
			else
			{
				ReceiveDailyGift(index, item, true);
			}
		}

		/// <summary>
		/// Only the slot matching DailyId pays out, and clicks on any other slot do nothing. A
		/// claim advances DailyId, stamps DailyTime with the current time, turns off the daily icon
		/// and closes the window.
		/// </summary>
		private void ReceiveDailyGift(int index, Item item, bool isNewUser = false)
		{
			// The first-claim flag holds only at or below LEVEL_1, and in that case the planet
			// jump starts after the window closes.
			if (Player.Instance.Level > Constants.LEVEL_1)
				isNewUser = false;
			if (Player.Instance.DailyId == index + 1)
			{
				Player.Instance.GiftDays += 1;
				MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Dailyreward);
				ClaimUtil.ClaimItem(item, datas[index].ItemNum, "DailyGift", dailyPanel.GetChild(index));
				dailyPanel.GetChild(index).GetComponent<Animator>().SetBool("collect", true);
				Player.Instance.DailyId += 1;
				Player.Instance.DailyTime = TimeUtil.GetTimeStamp().ToString();
				dailyIcon.SetActive(false);
				if (!emailIcon.activeSelf)
					MainFrontController.Instance.SetTopIconActive((int)Constants.TopItem.Mail, false);
				AutoCloseWindow();
				if (isNewUser)
					StartCoroutine(MainFrontController.Instance.JumpPlanet());
			}
		}
		
		/// <summary>
		/// Closing at or below LEVEL_1 with no positive DailyTime, meaning no daily gift claimed
		/// yet, also starts the planet jump, as the first-claim path in ReceiveDailyGift does.
		/// </summary>
		void OnCloseClick()
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
			AutoCloseWindow();
			long preTime;
			long.TryParse(Player.Instance.DailyTime, out preTime);
			if (preTime <= 0 && Player.Instance.Level <= Constants.LEVEL_1)
				StartCoroutine(MainFrontController.Instance.JumpPlanet());
		}

		/// <summary>
		/// The Init callback runs after the window is hidden, both on close and on a daily claim.
		/// </summary>
		private void AutoCloseWindow()
		{
			PopWinManager.Instance.HideWind(gameObject, false);
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Acts on the current selection. The button is shown only for an unclaimed selection, and
		/// it needs a prior row click because currenTransform is read at the end.
		/// </summary>
		private void OnClaimBtnClick()
		{
			if (currenEmail == null && currenGlobalEmail != null)
			{
				ReceiveEmail(currenGlobalEmail.ItemID, currenGlobalEmail.ItemNum);
				// Keys are joined with '|', so claiming "b" after "a" gives "a|b", the form
				// RemoveUnusedEmail edits.
				if(Player.Instance.EmailKey == null || Player.Instance.EmailKey.Equals(string.Empty))
				{
					Player.Instance.EmailKey = currenGlobalEmail.EmailKey;
				}
				else
				{
					Player.Instance.EmailKey += "|" + currenGlobalEmail.EmailKey;
				}
			}
			else if(currenEmail != null)
			{
				ReceiveEmail(currenEmail.ItemID, currenEmail.ItemNum);
				// Stamping ReceiveTime marks the mail claimed and starts its seven-day window in
				// DeleteEmails.
				currenEmail.ReceiveTime = TimeUtil.GetTimeStamp().ToString();
				DynamicData.GetInstance().UpdateEmail(currenEmail);
			}

			claimButton.gameObject.SetActive(false);
			currenTransform.Find("Image_ball").GetComponent<Image>().sprite = emailOpen;
			// Re-evaluates the unread icon now that this mail counts as claimed.
			EmailWind();
		}

		/// <summary>
		/// Grants the '|'-separated items, with counts at the matching positions, and logs the
		/// claim. Mail with no ItemID grants nothing and logs nothing.
		/// </summary>
		void ReceiveEmail(string itemId, string itemNum)
		{
			if (itemId != null && !itemId.Equals(string.Empty))
			{
				string[] ids = itemId.Split('|');
				string[] nums = itemNum.Split('|');
				ClaimUtil.ClaimRewards(ids, nums, "Email", transform, null);

				EventTracker.Instance().Add("ButtonClick", "ReceiveEmail")
				.Add("Id", ids)
				.Add("Count", nums)
				.LogEvent("EmailBaoard");
			}
		}
	}
}
