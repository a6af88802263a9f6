/*
 * Coroutines that animate cards moving between the upper, sub and main areas with DOTween tweens.
 * Each one waits out its tweens with WaitForSeconds before updating the board state. allCardInfos,
 * allNodes and poolItems are parallel lists sharing one card index. The sub pile is a chain linked
 * through NextIndex and starting at subCardInfosHead, and the main pile is the stack behind
 * StackPush and StackPop. Most coroutines bracket their work with SetShadowActivity or
 * SetShadowCanvasEnable. Pooled effect objects from CardPools are handed back after a fixed delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Framework.SQLite3;
using Framework.Tools;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Utility = Framework.Tools.Utility;

public partial class CardHandle : MonoBehaviour
{
	/// <summary>
	/// Sends every node from splitUpperAndSubIndex through splitSubAndMainIndex inclusive toward
	/// subHeadPos, starting each 0.04 s apart. With indices 10 and 20, the 11th tween starts at
	/// 0.40 s and ends at 1.20 s, so the 0.8 s wait after the loop (ending at 1.24 s) covers it.
	/// Only after MoveAndRotateTransEnumerator completes is mainCardInfosHead pushed and the sub
	/// head made clickable.
	/// </summary>
	private IEnumerator SubAndMainCardAnimEnumerator()
	{
		SetShadowActivity(true);
		var moveTime = 0.8f;
		var waitForSeconds = new WaitForSeconds(0.04f);
		var index = splitUpperAndSubIndex;
		while (index < splitSubAndMainIndex + 1)
		{
			allNodes[index].Trans.DOLocalMove(subHeadPos, moveTime, false);
			yield return waitForSeconds;
			index++;
		}
		yield return new WaitForSeconds(0.8f);
		yield return StartCoroutine(MoveAndRotateTransEnumerator(splitSubAndMainIndex, true));
		StackPush(mainCardInfosHead);
		allNodes[subCardInfosHead].RaycastEnable = true;
		InitStart7();
		SetShadowActivity(false);
		yield break;
	}

	/// <summary>
	/// The gold is credited at once, not when the animation ends. isWild doubles it and tags the
	/// label, so 15 shows "15x2" and adds 30. The pooled label is returned after 2 s.
	/// </summary>
	private IEnumerator AddGoldIEnumerator(int tmpGold, int InIndex, bool isWild = false)
	{
		var poolItem = CardPools.Instance.GetPoolItem(CardType.CardGetCoin);
		poolItem.Trans.Find("coin/fnt").GetComponent<Text>().text = string.Concat(
			tmpGold,
			isWild ? "x2" : string.Empty);
		poolItem.Trans.Find("coin/Particle System").GetComponent<ParticleSystem>().Play();
		poolItem.Trans.Find("coin").GetComponent<Animation>().Play("coin_get");
		UGUITools.AddChild(
			poolItem.GameObj,
			topCanvas,
			allCardInfos[InIndex].LocalPosition,
			Vector3.one,
			Quaternion.identity,
			int.MaxValue);
		Player.Instance.ChangeLocalGold(Player.Instance.Gold + (isWild ? tmpGold * 2 : tmpGold));
		yield return new WaitForSeconds(2f);
		CardPools.Instance.BackGameObject(poolItem);
		yield break;
	}

	/// <summary>
	/// Flips a card in two 0.2 s halves. It turns 90° about Y so the card is edge-on, then swaps it
	/// through TurnNode and turns back. node is reassigned because TurnNode returns the node to
	/// animate for the second half.
	/// </summary>
	private IEnumerator TurnCardEnumerator(int InIndex, bool InIsTurnBackcard)
	{
		var halfTurnTime = 0.2f;
		SetShadowCanvasEnable(true);
		var node = allNodes[InIndex];
		var waitForSeconds = new WaitForSeconds(halfTurnTime);
		// Captured before the first tween, so the second half returns to the starting angles
		// instead of the 90° pose.
		var localEulerAngles = node.Trans.localEulerAngles;
		node.Trans.DORotate(localEulerAngles + Vector3.up * 90f, halfTurnTime, RotateMode.Fast);
		yield return waitForSeconds;
		node = TurnNode(InIndex, InIsTurnBackcard);
		node.Trans.DORotate(localEulerAngles, halfTurnTime, RotateMode.Fast);
		yield return waitForSeconds;
		// Upper-card registration and match checks run only when a back card turns face up.
		if (InIsTurnBackcard)
		{
			AddUpperCard(InIndex);
			CheckMatchProps(InIndex);
			if (isUseTooltipProps)
			{
				AddTooltipHighLight();
			}
		}

		PlayAnim(InIndex);
		SetShadowCanvasEnable(false);
		yield break;
	}

	private IEnumerator MoveSubToHeadEnumerator()
	{
		// When the head index is below subCardInfosTail, the coroutine returns before touching
		// shadows, counts or the stack.
		if (subCardInfosHead < subCardInfosTail)
		{
			yield break;
		}

		SetShadowActivity(true);
		usableCardNum--;
		yield return StartCoroutine(MoveAndRotateTransEnumerator(subCardInfosHead, true));
		StackPush(subCardInfosHead);
		yield return null;
		PlayAnim(subCardInfosHead);
		yield return null;
		if (isUseTooltipProps)
		{
			AddTooltipHighLight();
		}

		// The head advances along NextIndex only after the old head has been pushed and animated.
		// The new head is then made clickable.
		subCardInfosHead = allNodes[subCardInfosHead].NextIndex;
		allNodes[subCardInfosHead].RaycastEnable = true;
		SetShadowActivity(false);
		yield break;
	}

	private IEnumerator MoveUpperToMainHeadEnumerator(CardNode InNode)
	{
		var moveTime = 0.3f;
		SetShadowCanvasEnable(true);
		if (isUseTooltipProps)
		{
			InNode.SetTooltipHighLightActive(false);
		}

		InNode.ChangeToNormal();
		InNode.Trans.SetParent(mainParent);
		InNode.Trans.SetAsLastSibling();
		var trans = InNode.Trans;
		var localPosition = trans.localPosition;
		// A card within 132 units horizontally just slides. Farther away it also spins a full
		// turn, against its side: at x = -200 with the head at 0, it spins -360.
		if (Mathf.Abs(localPosition.x - mainHeadPos.x) < 132f)
		{
			trans.DOLocalMove(mainHeadPos, moveTime)
				.SetEase(Ease.InBack);
		}
		else
		{
			var spinAngle = localPosition.x < mainHeadPos.x ? -360 : 360;
			trans.DOLocalMove(mainHeadPos, moveTime)
				.SetEase(Ease.InBack);
			trans.DOLocalRotate(Vector3.forward * spinAngle, moveTime, RotateMode.FastBeyond360);
		}

		ResetTheRelationship(InNode);
		// Waits only half of the 0.3 s move, plus one end of frame, before snapping the transform
		// to the stored values of mainCardInfosHead.
		moveTime *= 0.5f;
		yield return new WaitForSeconds(moveTime);
		yield return new WaitForEndOfFrame();
		var cardInfo = allCardInfos[mainCardInfosHead];
		trans.localPosition = cardInfo.LocalPosition;
		trans.localRotation = cardInfo.LocalRotation;
		trans.localScale = cardInfo.LocalScale;
		if (isUseTooltipProps)
		{
			AddTooltipHighLight();
		}

		SetShadowCanvasEnable(false);
		yield break;
	}

	/// <summary>
	/// Pops the top main card and flies it onto InNode. After 0.6 s, InNode's pool item becomes
	/// Normal, and its SecondDisappear clip reverts the node to normal when it finishes. The popped
	/// card then flies off and goes back to the pool.
	/// </summary>
	private IEnumerator ClearSecondEliminationCardEnumerator(CardNode InNode)
	{
		SetShadowActivity(true);
		var flyTime = 0.6f;
		var waitForSeconds = new WaitForSeconds(flyTime);
		var achievementData =
			DynamicData.GetInstance().GetAchievementDataByIndex(6);
		// The counter of achievement 6 is bumped only when that entry exists.
		if (achievementData != null)
		{
			achievementData.Count++;
			DynamicData.GetInstance().UpdateAchievementData(achievementData, true);
		}

		var index = StackPop();
		var cardNode = allNodes[index];
		cardNode.Trans.DOLocalMove(InNode.Trans.localPosition, flyTime);
		cardNode.Trans.DOLocalRotate(Vector3.forward * 390f, flyTime, RotateMode.FastBeyond360)
			.SetEase(Ease.InCubic);
		yield return waitForSeconds;
		poolItems[InNode.Index].ChangeType(CardType.Normal);
		AudioManager.Instance.PlaySound(AudioName.JellyHit);
		InNode.PlayAnim(
			AnimClip.SecondDisappear,
			false,
			delegate(TrackEntry entry) { InNode.ChangeToNormal(); });
		var localPosition = InNode.Trans.localPosition;
		// Near the head the card flies straight up 1000. Otherwise it leaves sideways: InNode at x
		// = 300 with the head at 0 is 300 ≥ 264 away, so x becomes 1260 and y rises by 200.
		if (Mathf.Abs(localPosition.x - mainHeadPos.x) < 264f)
		{
			localPosition.y += 1000f;
		}
		else
		{
			localPosition.x += localPosition.x < mainHeadPos.x ? -960 : 960;
			localPosition.y += 200f;
		}

		cardNode.Trans.DOLocalMove(localPosition, flyTime);
		cardNode.Trans.DOLocalRotate(Vector3.forward * 720f, flyTime, RotateMode.FastBeyond360);
		yield return waitForSeconds;
		BackGameObjectToPool(index);
		// An emptied main stack is refilled from the sub pile without waiting for that coroutine.
		if (mainCardStack.Count == 0)
		{
			StartCoroutine(MoveSubToHeadEnumerator());
			UpdateAddOrSubCardNum();
		}
		else if (isUseTooltipProps)
		{
			AddTooltipHighLight();
		}

		SetShadowActivity(false);
		yield break;
	}

	private IEnumerator ShowContinueEffect(int InIndex, bool InAddCoin)
	{
		var poolItem = CardPools.Instance.GetPoolItem(CardType.ContinueEffect);
		// The plural follows the count: "1 streak", "3 streaks".
		poolItem.Trans.Find("Streak/streak").GetComponent<Text>().text = string.Concat(
			ContinueTime,
			" streak",
			ContinueTime != 1 ? "s" : string.Empty);
		poolItem.Trans.Find("Streak/Particle System").GetComponent<ParticleSystem>()
			.Play();
		poolItem.Trans.Find("Streak").GetComponent<Animation>().Play("streak");
		// With a coin, the streak label sits 85 units above the card position where
		// AddGoldIEnumerator puts its coin label.
		if (InAddCoin)
		{
			UGUITools.AddChild(
				poolItem.GameObj,
				topCanvas,
				allCardInfos[InIndex].LocalPosition + new Vector3(0f, 85f, 0f),
				Vector3.one,
				Quaternion.identity);
		}
		else
		{
			UGUITools.AddChild(
				poolItem.GameObj,
				topCanvas,
				allCardInfos[InIndex].LocalPosition,
				Vector3.one,
				Quaternion.identity);
		}

		yield return new WaitForSeconds(1f);
		CardPools.Instance.BackGameObject(poolItem);
		yield break;
	}

	/// <summary>
	/// Deals InAddCount new back cards from path[0] along path. Pause wraps the whole deal, and
	/// each card takes 0.15 s and adds one to usableCardNum.
	/// </summary>
	private IEnumerator AddCard(int InAddCount)
	{
		Pause(true);
		SetShadowActivity(true);
		var dealTime = 0.15f;
		var waitForSeconds = new WaitForSeconds(dealTime);
		yield return waitForSeconds;
		// New cards are appended after every existing info and go on top of what is left of the
		// sub pile: the first of them links to the old head.
		var nextIndex = subCardInfosHead;
		subCardInfosHead = allCardInfos.Count;
		var i = subCardInfosHead;
		var dealt = 0;
		while (dealt < InAddCount)
		{
			// Each new info is built from the one at splitUpperAndSubIndex.
			allCardInfos.Add(
				new CardInfo(false, CardType.Normal, allCardInfos[splitUpperAndSubIndex]));
			poolItems.Add(
				CreateCardGameObject(
					subParent,
					CardType.BackCard,
					path[0],
					Vector3.one,
					new Quaternion(0f, 0f, 0.7f, 0.7f)));
			// poolItems and allNodes grow in step with allCardInfos, so i addresses the same card
			// in all three lists.
			allNodes.Add(poolItems[i].Node);
			// Each new node links to the one before it, so the last card added is the head of the
			// chain.
			allNodes[i].Init(i, int.MinValue, allCardInfos[i], CardPlace.Sub, this, nextIndex);
			nextIndex = i;
			allNodes[i].Trans.DOLocalPath(
				path,
				dealTime,
				PathType.Linear,
				PathMode.Full3D,
				10);
			allNodes[i].Trans.DOLocalRotate(Vector3.zero, dealTime);
			AudioManager.Instance.PlaySound(AudioName.CardFlip);
			yield return waitForSeconds;
			usableCardNum++;
			i++;
			dealt++;
		}

		// Moves the head from the first new index to the last: with 40 infos and 3 added, the head
		// is 42 and the chain runs 42→41→40→old head. With zero added, no card is dealt and the
		// head becomes Count - 1.
		subCardInfosHead += InAddCount - 1;
		allNodes[subCardInfosHead].RaycastEnable = true;
		if (isUseTooltipProps)
		{
			AddTooltipHighLight();
		}

		SetShadowActivity(false);
		Pause(false);
		yield break;
	}

	/// <summary>
	/// Returns the top main card to the sub pile face down and raises usableCardNum, the reverse of
	/// MoveSubToHeadEnumerator.
	/// </summary>
	private IEnumerator MoveHeadToSubEnumerator()
	{
		var halfTurnTime = 0.3f;
		SetShadowActivity(true);
		AudioManager.Instance.PlaySound(AudioName.CoinsBuyBTN);
		usableCardNum++;
		var index = StackPop();
		var rectTransform = allNodes[index].RectTrans;
		// Moves the pivot to the left-middle edge, (0, 0.5), so the 90° Y turn hinges on that
		// edge; it is restored to the centre after the flip.
		Framework.Tools.Utility.ResetPivot(rectTransform, Vector2.up * 0.5f);
		var x = (mainHeadPos.x + subHeadPos.x) * 0.5f;
		var waitForSeconds = new WaitForSeconds(halfTurnTime);
		rectTransform.DORotate(Vector3.up * 90f, halfTurnTime, RotateMode.FastBeyond360);
		rectTransform.DOLocalMoveX(x, halfTurnTime);
		yield return waitForSeconds;
		var cardNode = TurnNode(index, false);
		rectTransform = cardNode.RectTrans;
		rectTransform.SetParent(subParent);
		rectTransform.DORotate(Vector3.zero, halfTurnTime, RotateMode.FastBeyond360);
		rectTransform.DOLocalMoveX(subHeadPos.x, halfTurnTime);
		yield return waitForSeconds;
		Framework.Tools.Utility.ResetPivot(rectTransform, Vector2.one * 0.5f);
		if (isUseTooltipProps)
		{
			AddTooltipHighLight();
		}

		// Links the card in front of the old sub head, which stops being clickable.
		allNodes[subCardInfosHead].RaycastEnable = false;
		cardNode.NextIndex = subCardInfosHead;
		cardNode.RaycastEnable = true;
		subCardInfosHead = cardNode.Index;
		SetShadowActivity(false);
		yield break;
	}

	private IEnumerator MoveHeadToUpperEnumerator()
	{
		var moveTime = 0.25f;
		SetShadowActivity(true);
		var index = StackPop();
		var cardInfo = allCardInfos[index];
		var node = allNodes[index];
		// Each card the popped card covered gets it back as an upper node and leaves
		// frontUpperCardDict. Shown ones flip back face down, or stay face up with their animation
		// and highlight cleared when isNotUseShowAllCardProps is false.
		if (cardInfo.SubNodes != null)
		{
			var i = 0;
			while (i < cardInfo.SubNodes.Count)
			{
				if (allCardInfos[cardInfo.SubNodes[i]].IsShow)
				{
					if (isNotUseShowAllCardProps)
					{
						StartCoroutine(TurnCardEnumerator(cardInfo.SubNodes[i], false));
					}
					else
					{
						allNodes[cardInfo.SubNodes[i]].PlayAnim(AnimClip.None, false);
						allNodes[cardInfo.SubNodes[i]].SetTooltipHighLightActive(false);
					}
				}

				allCardInfos[cardInfo.SubNodes[i]].UpperNodes.Add(index);
				frontUpperCardDict.Remove(cardInfo.SubNodes[i]);
				i++;
			}
		}

		node.RectTrans.DORotateQuaternion(cardInfo.LocalRotation, moveTime)
			.SetEase(Ease.InQuart);
		node.RectTrans.DOLocalMove(cardInfo.LocalPosition, moveTime)
			.SetEase(Ease.InBack)
			.OnComplete(delegate
			{
				// Reparenting and raycast wait for the tween to finish, while AddUpperCard below
				// runs at once.
				node.Trans.SetParent(upperParent);
				node.RaycastEnable = true;
			});
		AddUpperCard(index);
		yield return new WaitForSeconds(moveTime);
		if (isUseTooltipProps)
		{
			AddTooltipHighLight();
		}

		SetShadowActivity(false);
		yield break;
	}

	private IEnumerator BombTimerEnumerator(int InTime, Image InImg)
	{
		var waitForSeconds = new WaitForSeconds(1f);
		var fill = 1f;
		// Drains the fill over InTime seconds. With 4 it shows 1, 0.75, 0.5 and 0.25, one per
		// second, then sets 0 and ignites about 4 s after starting.
		var fillStep = fill / InTime;
		while (fill > 0f && isBombUseful)
		{
			InImg.fillAmount = fill;
			fill -= fillStep;
			yield return waitForSeconds;
		}

		InImg.fillAmount = 0f;
		// Clearing isBombUseful stops the countdown and prevents ignition.
		if (!isBombUseful)
		{
			yield break;
		}

		StartCoroutine(IgniteTheBombEnumerator());
	}
}
