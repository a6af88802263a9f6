/*
 * Coroutines that run the card board's end-of-level and prop sequences: a bomb burning stock
 * cards, the success and failure flows, the time-over ending, the laser gun, shuffling and adding
 * cards. They share the stock range subCardInfosTail..subCardInfosHead over allNodes, plus
 * usableCardNum, trueScore and the gold tallies. Most of them wrap their work in
 * SetShadowActivity(true) and SetShadowActivity(false). On success, card scoring runs first, then
 * time scoring, then saving, and finally GameOverCallback. On failure, the flow goes through
 * PlayTimeOver, which also reports through GameOverCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.UIController;
using Framework.SQLite3;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Spine.Unity;

public partial class CardHandle : MonoBehaviour
{
	/// <summary>
	/// Destroys up to bombEnergy stock cards, starting at the tail, one every 0.3 s. For example,
	/// with tail 4, head 10 and bombEnergy 3, nodes 4, 5 and 6 are destroyed and the tail becomes
	/// 7. Only Normal cards reduce usableCardNum.
	/// </summary>
	private IEnumerator IgniteTheBombEnumerator()
	{
		SetShadowActivity(true);
		float interval = 0.3f;
		WaitForSeconds wait = new WaitForSeconds(interval);
		for (int index = subCardInfosTail, count = 0; count < bombEnergy && index <= subCardInfosHead; index++, count++)
		{
			if (allCardInfos[index].Type == CardType.Normal)
			{
				usableCardNum -= 1;
			}
			DestroyImmediate(allNodes[index].gameObject);
			yield return wait;
		}
		subCardInfosTail += bombEnergy;
		// If no bombs are left, the bomb object is removed; otherwise ShowBomb runs after one
		// second.
		if (leftBombCount == 0)
		{
			DestroyImmediate(bombGameObj);
		}
		else
		{
			Invoke("ShowBomb", 1f);
		}
		SetShadowActivity(false);
	}

	public IEnumerator GameOverEnumerator(bool InIsSucceed, Constants.QuitWind quitType)
	{
		SetShadowActivity(true);
		// Taken before the card-scoring coroutine sets usableCardNum to 0, so the high score and
		// the time-over log see the count of cards still held.
		int leftCardNum = usableCardNum;
		if (InIsSucceed)
		{
			SetEndGameAndMoreCardBtnActivity(false);
			leftTime = StopTime();
			yield return new WaitForSeconds(0.6f);

			// Cards used this level, e.g. 30 stock cards at start with 12 left gives 18 used.
			int usedCardNum = splitSubAndMainIndex - splitUpperAndSubIndex - usableCardNum;
			// Achievement 11 keeps the lowest number of cards used and is overwritten only when
			// beaten. A count of zero is stored as -1.
			AchievementData achievement = DynamicData.GetInstance().GetAchievementDataByIndex(11);
			if (usedCardNum < achievement.Count)
			{
				achievement.Count = usedCardNum != 0 ? usedCardNum : -1;
				DynamicData.GetInstance().UpdateAchievementData(achievement, true);
			}
			DynamicData.GetInstance().ProcessFestival(true);
			yield return StartCoroutine(CalculateCardScoreWhenSuccessEnumerator());

			RemoveAllBomb();
			// Only timed levels (levelTime not zero) record time. For example, levelTime 120 and
			// leftTime 45 give usedTime 75. This is read before the time-score coroutine counts
			// leftTime down to zero.
			if (levelTime != 0)
			{
				achievement = DynamicData.GetInstance().GetAchievementDataByIndex(9);
				int usedTime = levelTime - leftTime;
				if (usedTime < achievement.Count)
				{
					achievement.Count = usedTime;
					DynamicData.GetInstance().UpdateAchievementData(achievement, true);
				}
				yield return StartCoroutine(CalculateTimeScoreWhenSuccessEnumerator());
			}

			SaveHighScore(leftCardNum);
			// A win adds one success and resets the failure streak.
			levelInfo.SuccessTime += 1;
			levelInfo.FailTime = 0;
			SetLevelInfo(levelInfo);
			yield return null;

			Debug.LogError("<--Success-->" + trueScore);
			if (GameOverCallback != null)
			{
				Debug.Log("finalCardGold:" + finalCardGold);
				Debug.Log("removeCardGold:" + removeCardGold);
				Debug.Log("streakGold:" + streakGold);
				// The reward gold is the sum of the three tallies filled during scoring.
				GameOverCallback(true, trueScore, finalCardGold + removeCardGold + streakGold);
			}
		}
		else
		{
			levelInfo.FailTime += 1;
			SetLevelInfo(levelInfo);
			// A festival level that times out offers a continue for 200 gold. Accepting deducts
			// the gold and restarts the countdown with 20. Declining stops the clock and plays the
			// time-over ending.
			if (quitType == Constants.QuitWind.TimeUp && DynamicData.GetInstance().ContainsFestival(LocalDynamicData.GetInstance().CurrentLevel))
			{
				MainFrontController.Instance.OnQuitClick(quitType, 200, () =>
				{
					MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
					Player.Instance.Gold -= 200;
					mainUI.StartCountdown(levelTime, 20);
				}, () =>
				{
					leftTime = StopTime();
					MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
					StartCoroutine(PlayTimeOver(leftCardNum));
				});
				Debug.LogError("Game Over");
			}
			else
			{
				leftTime = StopTime();
				StartCoroutine(PlayTimeOver(leftCardNum));
			}
		}
		// The failure path starts PlayTimeOver without waiting for it, so the shadow is lifted
		// while that coroutine is still running.
		SetShadowActivity(false);
	}

	/// <summary>
	/// Pauses play, then shows the TimeOver Spine animation for 1.5 s, but only when a timed level
	/// has run out of time. It then logs the session when a user is signed in, and reports a loss
	/// with score 0.
	/// </summary>
	private IEnumerator PlayTimeOver(int leftCardNum)
	{
		Pause(true);
		if (levelTime != 0 && leftTime == 0)
		{
			GameObject timeOverObj = UGUITools.AddChild(Resources.Load("FX/Prefab/TimeOver"), topCanvas);
			timeOverObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "animation", false);
			yield return new WaitForSeconds(1.5f);
			DestroyImmediate(timeOverObj);
		}
		if (LoginManager.UserId != null)
		{
			// TimeCost holds a tick count as text. The elapsed time is the absolute difference
			// from now, in seconds, rounded to two decimals.
			TimeSpan now = new TimeSpan(DateTime.Now.Ticks);
			TimeSpan start = new TimeSpan(long.Parse(LocalDynamicData.GetInstance().TimeCost));
			float seconds = (float)Math.Round(now.Subtract(start).Duration().TotalSeconds, 2);
			Level level = StaticData.GetInstance().GetLevelById(LocalDynamicData.GetInstance().CurrentLevel);
			int star = StaticData.GetInstance().GetLevelStar(level, trueScore);
			PeltaLorLog.Instance.GpLogGameTime(seconds + string.Empty, LocalDynamicData.GetInstance().CurrentLevel, 0, leftCardNum, allUpperCardDict.Count, 0, star);
		}
		if (GameOverCallback != null)
		{
			GameOverCallback(false, 0, finalCardGold + removeCardGold + streakGold);
		}
	}

	/// <summary>
	/// Walks the stock from head back to tail through NextIndex, paying each card in points and
	/// gold. Normal cards earn HandCardPoint; other types earn five times that.
	/// </summary>
	private IEnumerator CalculateCardScoreWhenSuccessEnumerator()
	{
		SetShadowActivity(true);
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		mainUI.InitFlyScoreAnim();
		finalCardCount = 0;
		finalCardGold = 0;
		while (subCardInfosHead >= subCardInfosTail)
		{
			CardNode node = allNodes[subCardInfosHead];
			if (node.Info.Type == CardType.Normal)
			{
				trueScore += currentLevelData.HandCardPoint;
			}
			else
			{
				trueScore += currentLevelData.HandCardPoint * 5;
			}
			usableCardNum -= 1;
			BackGameObjectToPool(subCardInfosHead, null);
			mainUI.ChangeScore(trueScore);
			StartCoroutine(mainUI.ShowScoreAnim());
			finalCardCount++;
			// Gold climbs by AddGoldInterval after every HandCardInterval cards, using integer
			// division, and is capped at AddGoldLimit. For example, with base 10, interval 3, step
			// 5 and limit 30, cards 1–3 get 10 and cards 4–6 get 15. The 13th card would reach 30,
			// the cap.
			int gold = currentLevelData.HandCardGold + (finalCardCount - 1) / currentLevelData.HandCardInterval * currentLevelData.AddGoldInterval;
			gold = gold > currentLevelData.AddGoldLimit ? currentLevelData.AddGoldLimit : gold;
			// Special cards count double in the tally.
			finalCardGold += node.Info.Type == CardType.Normal ? gold : gold * 2;
			StartCoroutine(AddGoldIEnumerator(gold, node.Index, node.Info.Type != CardType.Normal));
			subCardInfosHead = node.NextIndex;
			yield return wait;
		}
		// Every held card has been spent, so the count is forced to zero.
		usableCardNum = 0;
		if (backupNode != null)
		{
			BackGameObjectToPool(backupNode.Index, null);
		}
		backStepCount = 0;
		// Returns every card on the main stack to the pool, resetting its pivot to the centre and
		// showing it again.
		while (mainCardStack.Count > 0)
		{
			int index = mainCardStack.Pop();
			BackGameObjectToPool(index, x =>
			{
				allNodes[index].RectTrans.pivot = Vector2.one * 0.5f;
				allNodes[index].GameObj.SetActive(true);
			});
		}
		SetShadowActivity(false);
	}

	/// <summary>
	/// Converts the remaining seconds into points, one second per 0.1 s tick. For example, 45
	/// seconds left takes 4.5 s and adds 45 × PointPerSecond.
	/// </summary>
	private IEnumerator CalculateTimeScoreWhenSuccessEnumerator()
	{
		float interval = 0.1f;
		SetShadowActivity(true);
		WaitForSeconds wait = new WaitForSeconds(interval);
		while (leftTime > 0)
		{
			leftTime--;
			mainUI.ShowTime(leftTime, levelTime);
			trueScore += currentLevelData.PointPerSecond;
			mainUI.ChangeScore(trueScore);
			yield return wait;
		}
		SetShadowActivity(false);
	}

	/// <summary>
	/// Each of InRemoveCount shots first tries UseLaserGunRemoveMatchCard, waiting 0.5 s if it
	/// removed something. It then fires at a random front card. The card is only changed in the
	/// animation's Complete handler, so the board updates after the loop has moved on.
	/// </summary>
	private IEnumerator UseLaserGunPropsEnumerator(int InRemoveCount, bool InIsSubCard = false)
	{
		GameObject animGameObj = null;
		SetShadowActivity(true);
		Pause(true);
		if (isUseTooltipProps)
		{
			ClearTooltioHighLight();
		}
		float interval = 0.4f;
		SkeletonDataAsset laserData = Resources.Load<SkeletonDataAsset>("Spine/Item/item1/item1_SkeletonData");
		WaitForSeconds wait = new WaitForSeconds(interval);
		for (int i = 0; i < InRemoveCount; i++)
		{
			if (UseLaserGunRemoveMatchCard())
			{
				yield return new WaitForSeconds(0.5f);
			}
			int frontCount = frontUpperCardDict.Count;
			if (frontCount > 0)
			{
				// Random.Range with int bounds excludes the maximum, so any front card from 0 to
				// frontCount-1 can be hit.
				int key = frontUpperCardDict.ElementAt(Random.Range(0, frontCount)).Key;
				CardNode node = allNodes[key];
				animGameObj = UGUITools.AddChild(new GameObject("LaserGun"), node.Trans);
				SkeletonAnimation laserAnim = animGameObj.AddComponent<SkeletonAnimation>();
				laserAnim.skeletonDataAsset = laserData;
				animGameObj.GetComponent<MeshRenderer>().sortingOrder = 3;
				laserAnim.timeScale = 2.2f;
				laserAnim.Initialize(false);
				MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.LaserGun);
				// Normal and number cards are removed and scored. Time cards are cleared.
				// SecondElimination is downgraded to Normal. SecondMatchFrontElimination gets a
				// fresh number and becomes Normal. MatchFrontElimination is removed without
				// scoring. Other types attach no handler.
				switch (node.Info.Type)
				{
					case CardType.Normal:
					case CardType.AddNumCard:
					case CardType.SubNumCard:
						laserAnim.state.SetAnimation(0, "GunFire", false).Complete += trackEntry =>
						{
							SubUpperCard(key);
							BackGameObjectToPool(key, null);
							ResetTheRelationship(node);
							AddScore(false);
							RemoveCardFromPool(node.CardNum);
							DestroyImmediate(animGameObj);
						};
						break;
					case CardType.TimeCard:
						laserAnim.state.SetAnimation(0, "GunFire", false).Complete += trackEntry =>
						{
							ClearAddTimeCard(node, true);
							RemoveCardFromPool(node.CardNum);
							DestroyImmediate(animGameObj);
						};
						break;
					case CardType.SecondElimination:
						laserAnim.state.SetAnimation(0, "GunFire", false).Complete += trackEntry =>
						{
							node.ChangeToNormal(CardType.Normal);
							poolItems[key].ChangeType(CardType.Normal);
							propDict.Remove(key);
							DestroyImmediate(animGameObj);
						};
						break;
					case CardType.SecondMatchFrontElimination:
						laserAnim.state.SetAnimation(0, "GunFire", false).Complete += trackEntry =>
						{
							int cardNum = dynamicAlgorithm.GetCard(dynamicTrigger.GetTrigger(), GetCardPool(), false);
							AddCardToPool(cardNum);
							node.SetCardNum(cardNum, Type);
							node.ChangeToNormal(CardType.Normal);
							poolItems[key].ChangeType(CardType.Normal);
							propDict.Remove(key);
							DestroyImmediate(animGameObj);
						};
						break;
					case CardType.MatchFrontElimination:
						laserAnim.state.SetAnimation(0, "GunFire", false).Complete += trackEntry =>
						{
							SubUpperCard(key);
							BackGameObjectToPool(key, null);
							ResetTheRelationship(node);
							propDict.Remove(key);
							DestroyImmediate(animGameObj);
						};
						break;
				}
				yield return wait;
			}
			yield return wait;
		}
		// When the prop was used from the stock and front cards remain, the stock is advanced to
		// the head. Otherwise the board is rechecked for matching props.
		if (InIsSubCard && frontUpperCardDict.Count != 0)
		{
			StartCoroutine(MoveSubToHeadEnumerator());
			UpdateAddOrSubCardNum(true);
		}
		else
		{
			CheckAllMatchProps();
		}
		Pause(false);
		SetShadowActivity(false);
	}

	/// <summary>
	/// Without the show-all prop, the head card's number is taken out of the pool while the pool is
	/// permuted and dealt to the front cards, then put back. The head card therefore keeps its
	/// number. Otherwise, the numbers of all upper cards are permuted among themselves.
	/// </summary>
	private IEnumerator ShuffleTheCards()
	{
		SetShadowActivity(true);
		if (isNotUseShowAllCardProps)
		{
			int headCardNum = allNodes[mainCardStack.Peek()].CardNum;
			RemoveCardFromPool(headCardNum);
			cardPool = dynamicAlgorithm.SwapCards(GetCardPool());
			int poolIndex = 0;
			foreach (KeyValuePair<int, int> pair in frontUpperCardDict)
			{
				CardNode node = allNodes[pair.Key];
				// Cards holding int.MinValue are skipped, so pool positions line up only with
				// cards that hold a number.
				if (node.CardNum != int.MinValue)
				{
					node.SetCardNum(cardPool[poolIndex], Type);
					poolIndex++;
				}
			}
			AddCardToPool(headCardNum);
		}
		else
		{
			AlgorithmArray cards = dynamicAlgorithm.GetEmptyArray();
			foreach (KeyValuePair<int, int> pair in allUpperCardDict)
			{
				CardNode node = allNodes[pair.Key];
				if (node.CardNum != int.MinValue)
				{
					cards.Add(node.CardNum);
				}
			}
			cards = dynamicAlgorithm.SwapCards(cards);
			int cardIndex = 0;
			foreach (KeyValuePair<int, int> pair in allUpperCardDict)
			{
				CardNode node = allNodes[pair.Key];
				if (node.CardNum != int.MinValue)
				{
					node.SetCardNum(cards[cardIndex], Type);
					cardIndex++;
				}
			}
		}
		yield return new WaitForSeconds(0.1f);
		SetShadowActivity(false);
		if (isUseTooltipProps)
		{
			AddTooltipHighLight();
		}
	}

	/// <summary>
	/// Adds the cards first, then moves the stock to the head, one after the other, before
	/// refreshing the counter.
	/// </summary>
	private IEnumerator AddCardEnumerator(int InAddCount)
	{
		SetShadowActivity(true);
		yield return StartCoroutine(AddCard(InAddCount));
		yield return StartCoroutine(MoveSubToHeadEnumerator());
		UpdateAddOrSubCardNum(true);
		SetShadowActivity(false);
	}
}
