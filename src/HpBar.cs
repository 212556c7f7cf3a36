/*
 * Keeps a world-space health bar one unit above its parent, turned to face away from the camera.
 * Damaged sets the fill fraction, with a cast so 30 of 120 gives 0.25 rather than 0, and restarts
 * a 5 s timer. When the timer runs out, the bar hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class HpBar : MonoBehaviour
{
    public Image HealthBar;
    float Timer;

    public void Damaged(int health, int maxhealth)
    {
        HealthBar.fillAmount = (float)health / maxhealth;
        Timer = 5;
    }
    private void LateUpdate()
    {
        transform.position = transform.parent.position + Vector3.up;
        transform.rotation = Quaternion.LookRotation(transform.position - CameraControll.instance.transform.position);

        Timer -= Time.deltaTime;
        if(Timer < 0)
        {
            Timer = 5;
            gameObject.SetActive(false);
        }
    }
}
