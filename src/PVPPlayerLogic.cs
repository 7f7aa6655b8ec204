using System;

/// <summary>
/// A side in a PvP game. The sender side reports its moves to pvpClient; the receiver side replays
/// the moves that arrive (PVPPlayerReceiverComponent).
/// </summary>
public class PVPPlayerLogic : PlayerLogic
{
	public PVPPlayerLogicType logicType;
	[NonSerialized] public PVP.CardGameClient pvpClient;
	[NonSerialized] private PVPPlayerSenderComponent sender;
	[NonSerialized] private PVPPlayerReceiverComponent receiver;

	public PVPPlayerSenderComponent Sender
	{
		get { return logicType == PVPPlayerLogicType.Sender ? sender : null; }
	}

	public PVPPlayerReceiverComponent Receiver
	{
		get { return receiver; }
	}

	public override void Init()
	{
		Init_Base();
		sender = new PVPPlayerSenderComponent(this);
		receiver = new PVPPlayerReceiverComponent(this);
		InitWithDeck(logicType == PVPPlayerLogicType.Sender ? LevelManager.Instance.PlayerHumanDeck : LevelManager.Instance.Player2HumanDeck, false, true);
	}

	/// <summary>
	/// Shows the opponent dragging a hand card, or letting it go.
	/// </summary>
	public void OnDragCard(CardListItem item, bool bStartDrag)
	{
		if (bStartDrag)
		{
			Widget.Hand.FakeStartDragItem(item);
		}
		else
		{
			Widget.Hand.FakeEndDragItem();
		}
	}

	public override void PlayCard(CardInstance card)
	{
		if (Sender != null)
		{
			Sender.SendEventPlayCard(card);
		}
		base.PlayCard(card);
	}

	public override void Attack(AttackEvent attackEvent)
	{
		if (Sender != null)
		{
			Sender.SendEventSideAttack();
		}
		base.Attack(attackEvent);
	}

	public override void ManualEndTurn()
	{
		if (Sender != null)
		{
			Sender.SendEventEndTurn();
		}
		base.ManualEndTurn();
	}
}
