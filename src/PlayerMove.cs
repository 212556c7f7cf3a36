/*
 * Drives a first-person player each frame through a CharacterController, reading pause, death
 * panel, cursor lock, creative mode and hotbar state from GameManager. Grounding is tested with a
 * sphere at GroundCheck against the ground and enemy layers, and horizontal input moves the
 * player. Vertical motion comes either from gravity and jumps or, in creative mode, from flight
 * toggled by a double tap. Camera raycasts on mouse buttons and F place the current hotbar object,
 * remove or edit tagged objects, and pick up gun drops. Standing below y = -30 costs 10 health
 * every frame.
 */
using UnityEngine;

public class PlayerMove : MonoBehaviour
{
    public float Speed = 8f;
    public float JumpHeight = 1.5f;
    const float gravity = -9.81f;

    float FlyTimer;
    public bool isFlying;

    public Transform GroundCheck;
    const float GroundDistance = 0.4f;
    public LayerMask GroundMask;
    public LayerMask EnemyMask;

    public CharacterController controller;
    public Camera MainCam;
    public GameObject WeaponCam;
    Vector3 velocity;

    bool isGrounded;
    private void Update()
    {
        // While paused or on the death panel, nothing runs, including gravity and fall damage.
        if (GameManager.instance.Paused || GameManager.instance.DeathPanel.activeSelf) return;

        bool cursorLocked = GameManager.instance.cursorLocked;

        //바닥 새로운 시스템 Ground와 Enemy
        isGrounded = Physics.CheckSphere(GroundCheck.position, GroundDistance, GroundMask) || Physics.CheckSphere(GroundCheck.position, GroundDistance, EnemyMask);
        // While flying, vertical velocity is held at -2 and gravity is skipped below, so when
        // flight ends the fall starts from -2 instead of a stored speed.
        if ((isGrounded && velocity.y < 0) || isFlying)
        {
            velocity.y = -2f; //중력에 작용받는 시간 초기화
        }

        if (cursorLocked)
        {
            float x = Input.GetAxis("Horizontal");
            float z = Input.GetAxis("Vertical");

            Vector3 move = transform.right * x + transform.forward * z;
            // Flight doubles horizontal speed: 8 becomes 16 units per second.
            if(isFlying)
                controller.Move(Speed * 2 * Time.deltaTime * move);
            else
                controller.Move(Speed * Time.deltaTime * move);
        }

        // A grounded jump sets vertical speed to sqrt(1.5 * -2 * -9.81) = sqrt(29.43), about 5.42
        // units per second, with the default JumpHeight.
        if (Input.GetKeyDown(KeyCode.Space) && cursorLocked)
        {
            //스페이스바 누르면 땅에서 점프
            if (isGrounded)
            {
                //점프 하는데 필요한 초기속도, v = 루트(2*중력*JumpHeight)
                velocity.y = Mathf.Sqrt(JumpHeight * -2f * gravity);
            }

            //더블로 스페이스바 누르면 날기 
            if(GameManager.instance.CreativeMode)
            {
                // Every press in creative mode sets FlyTimer to 0.3 s, and the timer drops by
                // deltaTime each frame, so a second press within 0.3 s toggles flight. A grounded
                // first press also jumps.
                if (FlyTimer > 0)
                {
                    isFlying = !isFlying;
                }
                FlyTimer = .3f;
            }
        }

        FlyTimer -= Time.deltaTime;
        if (isFlying && cursorLocked)
        {
            //스페이스바 누르고 있으면 올라감
            if (Input.GetKey(KeyCode.Space))
            {
                // Flying climbs or sinks at 5 units per second.
                controller.Move(5 * Vector3.up * Time.deltaTime);
            }
            //Left Shift를 누르고 있으면 내려감
            if (Input.GetKey(KeyCode.LeftShift))
            {
                controller.Move(5 * Vector3.down * Time.deltaTime);

                // Descending while touching the ground ends flight.
                if(isGrounded)
                {
                    isFlying = false;
                }
            }
        }

        //날지 않으면 떨어짐
        if (!isFlying)
        {
            //속도가 y-9.8m/s로 가속중이므로 v에 -9.81 m/s gravity 값을 더해줌
            velocity.y += gravity * Time.deltaTime;
            //속도가 적용된 값을 CharacterController의 Move에 적용
            controller.Move(velocity * Time.deltaTime);
        }

        //좌클릭하면 현재 핫바 오브젝트 생성
        if (Input.GetKeyDown(KeyCode.Mouse0) && cursorLocked)
        {
            //raycast 사용
            RaycastHit hit;

            //[1] raycast를 사용해 어디에 생성할지 위치 구하기
            if (Physics.Raycast(MainCam.transform.position, MainCam.transform.forward, out hit, 30f) && !hit.transform.tag.Equals("Player"))
            {
                Transform curHotbar = GameManager.instance.Hotbar.GetChild(GameManager.instance.index);

                // An empty slot, or a gun in the slot, places nothing.
                if (curHotbar.childCount > 0)
                {
                    InventoryItem item = curHotbar.GetChild(0).GetComponent<InventoryItem>();
                    if (!item.isGun)
                    {
                        //[2] 구한 위치에 현재 핫바에 있는 오브젝트 생성
                        Transform tmpBlock = ObjManager.instance.makeObj(item.curObj, hit.point).transform;

                        Vector3 normal = hit.normal;
                        // The object is pushed one unit out of the surface along its normal, and
                        // the downward ray is cast from there, reusing hit.
                        tmpBlock.position += normal;

                        //아래 지면의 기울기에 맞춰 회전
                        if (Physics.Raycast(tmpBlock.position, Vector3.down, out hit, 100f))
                        {
                            tmpBlock.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                        }

                        // The object needs at least one child. For an upward normal with the
                        // object at y = 1 and its first child at y = 0.5, the factor is 1 - 1 +
                        // 0.5 = 0.5, so the object ends at y = 0.5.
                        tmpBlock.position -= normal * (1f - tmpBlock.position.y + tmpBlock.GetChild(0).position.y);
                    }
                }
            }
        }

        //우클릭하면 오브젝트 제거
        if (Input.GetKeyDown(KeyCode.Mouse1) && GameManager.instance.CreativeMode && GameManager.instance.curGun == null && cursorLocked)
        {
            RaycastHit hit;

            // Only objects tagged Obj within 30 units are removed, and only in creative mode with
            // no gun held.
            if (Physics.Raycast(MainCam.transform.position, MainCam.transform.forward, out hit, 30f) && hit.transform.tag.Equals("Obj"))
            {
                hit.transform.gameObject.SetActive(false);
            }
        }

        //F 누르면 오브젝트 에디터 열기
        if (Input.GetKeyDown(KeyCode.F) && cursorLocked)
        {
            RaycastHit hit;
            // In creative mode, F opens the editor for a tagged Obj within 30 units; separately, a
            // GunDrop within 5 units is picked up in any mode.
            if (GameManager.instance.CreativeMode && Physics.Raycast(MainCam.transform.position, MainCam.transform.forward, out hit, 30f) && hit.transform.tag.Equals("Obj"))
            {
                GameManager.instance.OpenScriptEditing(hit.transform.GetComponent<ObjScript>());
            }

            //또는 오브젝트 쳐다보면
            if (Physics.Raycast(MainCam.transform.position, MainCam.transform.forward, out hit, 5f) && hit.transform.tag.Equals("GunDrop"))
            {
                //쳐다보고 있는 오브젝트 반환
                GunDrop drop = hit.transform.GetComponent<GunDrop>();
                GameManager.instance.GiveItemAuto(drop.GunPrf, drop.image, true);
                hit.transform.gameObject.SetActive(false);
            }
        }

        if (Input.GetKeyDown(KeyCode.Mouse1) && cursorLocked)
        {
            //망원경을 쳐다보고 우클릭하면 이후 처리 중단
            RaycastHit hit;
            //오브젝트 쳐다보고 있으면
            if (Physics.Raycast(MainCam.transform.position, MainCam.transform.forward, out hit, 5f) && hit.transform.tag.Equals("Telescope"))
            {
                // Returning here skips only the fall damage check for this frame.
                return;
            }
        }

        //추락 데미지 처리
        if(transform.position.y < -30)
        {
            // This repeats every frame while the player stays below y = -30.
            GameManager.instance.GetDamage(10);
        }
    }
}
