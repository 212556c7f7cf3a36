/*
 * A floating damage number: Setup sets the text and a random sideways drift, then each frame it
 * rises, turns away from the camera so it reads correctly, fades in its last half second and
 * deactivates itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class DamageText : MonoBehaviour
{
    public TextMeshPro Text;

    Color color;

    float xForce;

    float Timer = 1.5f;
    
    public void Setup(int damage)
    {
        color = Text.color;

        Text.text = damage.ToString();

        xForce = Random.Range(-1.5f, 1.5f);
    }

    private void LateUpdate()
    {
        transform.localPosition += new Vector3(xForce, 1, -1) * Time.deltaTime;
        transform.rotation = Quaternion.LookRotation(transform.position - CameraControll.instance.transform.position);

        Timer -= Time.deltaTime;

        if (Timer < 0.5f)
        {
            color.a *= 0.85f;
            Text.color = color;
        }

        if (Timer < 0f)
        {
            // Reset so the reused object starts full again.
            Timer = 1.5f;
            Text.color = Color.white;
            this.gameObject.SetActive(false);
        }
    }
}
