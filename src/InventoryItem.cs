/*
 * Lets an inventory icon be dragged between slots. On drag start it remembers its slot, moves
 * under the first child of the slot's grandparent and stops taking raycasts, so the drop reaches
 * the slot below. On drag end it waits to the end of the frame so any slot drop has run. If it
 * still sits under an object named InventoryBG, it returns to the slot it came from.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour,IDragHandler,IBeginDragHandler,IEndDragHandler
{
    public bool isGun;
    public GameObject curObj;
    [HideInInspector]
    public Transform originalSlot;
    Image image;
    private void Awake()
    {
        image = GetComponent<Image>();
    }
    public void OnDrag(PointerEventData eventData)
    {
        transform.position = eventData.position;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        originalSlot = transform.parent;
        transform.SetParent(originalSlot.parent.parent.GetChild(0));
        image.raycastTarget = false;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        transform.localPosition = Vector3.zero;
        image.raycastTarget = true;
        StartCoroutine(CheckError());
    }

    IEnumerator CheckError()
    {
        yield return new WaitForEndOfFrame();
        // No slot took the item, so its parent is still the drag layer.
        if (transform.parent.gameObject.name.Equals("InventoryBG"))
        {
            transform.SetParent(originalSlot);
            transform.localPosition = Vector3.zero;
        }
    }


}
