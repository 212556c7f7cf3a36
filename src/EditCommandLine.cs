using UnityEngine;

public class EditCommandLine : MonoBehaviour
{
    //매 줄마다 붙어있음
    public int IndentCount;

    public RectTransform InputField; //width 조절용

    private void OnEnable()
    {
        IndentCount = 0;
    }

    /// <summary>
    /// 줄 삭제 
    /// </summary>
    public void DeleteLine()
    {
        // The line moves under GameManager so that, while hidden, it leaves its current parent.
        this.transform.SetParent(GameManager.instance.transform);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 줄 들여쓰기 (tap)
    /// </summary>
    public void Indent()
    {
        if (IndentCount >= 10) return;

        IndentCount++;
        // Each indent narrows the field by 15. At the cap of 10 it is 600 - 150 = 450 wide.
        InputField.sizeDelta = new Vector2(600 - IndentCount * 15, 30);
    }

    /// <summary>
    /// 줄 내어쓰기 (Shift + tap)
    /// </summary>
    public void Outdent()
    {
        if (IndentCount <= 0) return;

        IndentCount--;
        InputField.sizeDelta = new Vector2(600 - IndentCount * 15, 30);
    }
}
