using UnityEngine;

public class CameraControll : MonoBehaviour
{
    public static CameraControll instance;
    public static CameraControll Instance
    {
        get
        {
            if (instance == null) return null;
            return instance;
        }
    }
    public float MouseSensitivity = 100f;

    float xRotation;
    public Transform PlayerBody;

    public float Recoil_xOffset;

    public bool Scoped;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        Cursor.lockState = CursorLockMode.Locked;
    }

    private void Update()
    {
        // Read every frame, so each frame's mouse movement is applied once, scaled by the frame's
        // time.
        float mouseSensitivity = MouseSensitivity * Time.deltaTime;

        if (Scoped) mouseSensitivity *= 0.3f;

        //get mouse X, Y Input
        float mouseX = Input.GetAxis("Mouse X") * mouseSensitivity;
        float mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity;

        xRotation -= mouseY; 
        // Only the mouse pitch is clamped. Recoil is subtracted afterwards and can push the view
        // past 90°.
        xRotation = Mathf.Clamp(xRotation, -90f, 90f); //마우스 위 아래 방향 고정

        transform.localRotation = Quaternion.Euler(xRotation - Recoil_xOffset, 0f, 0f); //카메라 회전값 (y는 core)
        PlayerBody.Rotate(Vector3.up * mouseX); //마우스 좌우회전은 바디에 영향을 줌

        if(Recoil_xOffset > 0.2f)
        {
            // Recoil decays by 5% per frame and snaps to zero at 0.2. A kick of 10 takes about 77
            // frames to settle.
            Recoil_xOffset *= 0.95f;
        }
        else
        {
            Recoil_xOffset = 0f;
        }
    }
}
