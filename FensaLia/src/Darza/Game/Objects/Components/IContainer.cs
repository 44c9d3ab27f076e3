/*
 * Contract for item-holding objects: item lookup by slot, adding and clearing item-event
 * callbacks, distance to a game object, and a game id.
 */
namespace FensaLia.Darza.Game.Objects.Components;

using JalbeVia.Structures;
using System;

public interface IContainer
{
    void AddItemEvent(Action<int, Item> action);
    void ClearItemEvent();
    Item GetItem(int slot);
    float Distance(GameObject obj);
    int GetGameId();
}
