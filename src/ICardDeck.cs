/*
 * Contract for a card deck: take, add or remove cards, query counts, shuffle, and look up by id.
 */
using UnityEngine;

public interface ICardDeck
{
	CardInstance Top();
	CardInstance PopTop();
	CardInstance TakeRandom();
	
	void Add(CardInstance card);
	void AddRandom(CardInstance card);
	
	bool HasCardsToDraw();

	int TotalCount();
	int CurrentCount();
	int MaxCount();

	void Shuffle();

	CardInstance GetElementById(int id);
	
	void Remove(CardInstance card);
}
