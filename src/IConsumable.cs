/*
 * Contract for consumables, with and without a CharacterStats target.
 */
using UnityEngine;

public interface IConsumable
{
    void Consume();
    void Consume(CharacterStats stats);
}
