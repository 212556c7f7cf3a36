/*
 * Handles dropping an inventory item on a slot. On the background, the item goes back to its own
 * slot. On an occupied slot, the current item moves to the dropped item's original slot, which
 * swaps the two. The dropped item is then re-parented here, and its position is reset by
 * InventoryItem's end-of-drag handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InventorySlot : MonoBehaviour,IDropHandler
{
    public bool isInventoryBG = false;
    public void OnDrop(PointerEventData eventData)
    {
        InventoryItem item = eventData.pointerDrag.GetComponent<InventoryItem>();

        if (isInventoryBG)
        {
            item.transform.SetParent(item.originalSlot);
        }
        else
        {
            if(transform.childCount>0)
            {
                Transform switchItem = GetComponent<Transform>().GetChild(0);
                switchItem.SetParent(item.originalSlot);
                switchItem.localPosition = Vector3.zero;
            }
            item.transform.SetParent(GetComponent<Transform>());
        }
     

    }
}
