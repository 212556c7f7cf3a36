/*
 * Runs one hand-held gun: while the game is unpaused and the cursor is locked, holding the left
 * mouse button fires at the FireDelay rate, spending a round, adding camera recoil, playing a
 * random Fire clip and spawning one bullet (five when isSG) plus a casing. Reloads go through the
 * Animator: R or an empty magazine sets the Reload trigger, StartReload sets isReloading (which
 * blocks firing) and EndReload refills. Magazine guns end the reload with a timed Invoke, while
 * pump guns add one round per PumpactionReload call. The scope state cuts bullet spread and swaps
 * the crosshair, weapon camera and field of view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class Gun : MonoBehaviour
{
    public float FireDelay;
    public float Recoil;
    private float curFireDelay;

    private bool isReloading;

    public int MaxAmmo;
    public int Damage;
    private int curAmmo;
    /// <summary>
    /// Index 0 holds the length of the reload clip used while rounds remain; index 1 holds the
    /// length of the clip whose name also contains "Ammo", used for reloading from empty.
    /// </summary>
    private float[] ReloadAnimationLength = new float[2];
    private bool ScopeOn;

    public bool isSG;
    public bool isPumpAction;
    public bool useBigCasing;

    public LayerMask Platformlayer;

    public Transform BulletPoint;
    public Transform BulletCasingPoint;

    private PlayerMove player;
    private CameraControll cam;
    Animator anim;
    AudioSource sound;
    public AudioClip[] Fire;

    void Awake()
    {
        anim = GetComponent<Animator>();
        sound = GetComponent<AudioSource>();

        // The magazine starts full, and the Animator's Ammo value is synced from this count on
        // enable.
        curAmmo = MaxAmmo;
        RuntimeAnimatorController curAnimCon = anim.runtimeAnimatorController;
        for(int i = 0; i < curAnimCon.animationClips.Length; i++)
        {
            if (curAnimCon.animationClips[i].name.Contains("Reload"))
            {
                if (curAnimCon.animationClips[i].name.Contains("Ammo"))
                {
                    ReloadAnimationLength[1] = curAnimCon.animationClips[i].length;
                }
                else
                    ReloadAnimationLength[0] = curAnimCon.animationClips[i].length;
            }
        }
    }

    void Start()
    {
        player = GameManager.instance.Player;
        cam = GameManager.instance.camcontroll;
    }

    private void OnEnable()
    {
        anim.SetInteger("Ammo", curAmmo);
        ScopeOn = false;
        // A pump reload runs on the animation's calls, which stopped when the gun was put away; a
        // magazine reload still ends by its Invoke.
        if (isPumpAction) isReloading = false;
        // Delays the HUD refresh by about one frame instead of writing the text right away.
        Invoke("UpdateAmmoText", Time.deltaTime);
    }
    private void OnDisable()
    {
        SetCrossHairFalse();
    }

    void Update()
    {
        if (GameManager.instance.Paused) return;
        if (GameManager.instance.cursorLocked)
        {
            // curFireDelay must be below zero, so with FireDelay 0.1 the next shot comes about 0.1
            // s later while the button is held.
            if (Input.GetKey(KeyCode.Mouse0) && curFireDelay < 0f && !isReloading && curAmmo > 0)
            {
                curFireDelay = FireDelay;
                cam.Recoil_xOffset += Recoil;
                curAmmo -= 1;
                anim.SetTrigger("Fire");
                anim.SetInteger("Ammo", curAmmo);
                sound.clip = Fire[Random.Range(0, Fire.Length)];
                sound.Play();
                UpdateAmmoText();
                if (isSG)
                {
                    // Each pellet calls ShootBullet separately, so each gets its own random
                    // spread.
                    for(int i = 0; i < 5; i++)
                        ShootBullet();
                }
                else
                    ShootBullet();
                GameObject Casing;
                if (useBigCasing)
                    Casing = ObjManager.instance.makeObj(ObjManager.instance.Casing2Prf,BulletCasingPoint.position);
                else
                    Casing = ObjManager.instance.makeObj(ObjManager.instance.Casing1Prf, BulletCasingPoint.position);
                Casing.transform.SetParent(player.transform);
            }
            anim.SetBool("Aim", Input.GetKey(KeyCode.Mouse1));
            anim.SetBool("Walk", Input.GetKey(KeyCode.W)&&!player.isFlying);
            // An empty magazine requests a reload without R, but only when no reload is running.
            if (Input.GetKeyDown(KeyCode.R) || curAmmo == 0)
            {
                if (!isReloading)
                {
                    anim.SetTrigger("Reload");
                }
            }
        }
        // Clamps the countdown near -1 so it doesn't fall without limit; any value below zero
        // already allows a shot.
        if(curFireDelay > -1f)
        curFireDelay -= Time.deltaTime;
    }
    void ShootBullet()
    {
        GameObject BulletPtr = ObjManager.instance.makeObj(ObjManager.instance.BulletPrf, cam.transform.position);
        BulletPtr.transform.SetParent(player.transform);
        BulletScript BS = BulletPtr.GetComponent<BulletScript>();
        BS.Damage = Damage;
        RaycastHit hit;
        // Casts from the camera centre to find what the crosshair points at, up to 500 units away.
        bool didHit = Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 500);
        // When scoped, or when the hit is under 2 units away, the bullet leaves from the camera
        // along its view, because the offset muzzle would aim at a steep angle to such a close
        // point.
        if (ScopeOn||(didHit && hit.distance < 2))
        {
            BulletPtr.transform.rotation = cam.transform.rotation;
        }
        else
        {
            BulletPtr.transform.position = BulletPoint.position;
            if (didHit)
            {
                // Aims from the muzzle to the crosshair's hit point so the shot lands where the
                // camera looks, not parallel to it.
                Vector3 dir = (hit.point - BulletPoint.position).normalized;
                BulletPtr.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
            }
            else
                BulletPtr.transform.rotation = cam.transform.rotation;
        }



        float power;

        // Spread in degrees: 0.2 when scoped, 4 for a shotgun, 1 otherwise; e.g. power 4 tilts
        // pitch and yaw each by a random amount in [-4, 4].
        if (ScopeOn)
        {
            power = 0.2f;
        }
        else if (isSG)
        {
            power = 4f;
        }
        else
        {
            power = 1f;
        }



        BulletPtr.transform.Rotate(Random.Range(-power, power), Random.Range(-power, power), 0);

        // Places the flash 0.2 units in front of the muzzle along the gun's forward axis and turns
        // it to match the bullet.
        GameObject muzzleFlash = ObjManager.instance.makeObj(ObjManager.instance.BulletFireEffectPrf, BulletPoint.position + transform.forward * 0.2f);
        muzzleFlash.transform.rotation = BulletPtr.transform.rotation;
    }
    void StartReload()
    {
        isReloading = true;        
        if (!isPumpAction)
        {
            // An empty magazine picks the longer empty-reload clip length (index 1); otherwise
            // index 0.
            int choose = (curAmmo == 0) ? 1 : 0;
            Invoke("EndReload", ReloadAnimationLength[choose]);
        }
        else
        {
            PumpactionReload();
        }
    }
    void PumpactionReload()
    {
        // Adds a single round per call; only when full is EndReload scheduled, after the normal
        // reload clip length.
        curAmmo += 1;
        anim.SetInteger("Ammo", curAmmo);
        UpdateAmmoText();
        if(curAmmo==MaxAmmo)
        Invoke("EndReload", ReloadAnimationLength[0]);
    }
    void EndReload()
    {
        isReloading = false;
        // Refills to MaxAmmo whatever the count, so a magazine reload drops the rounds left in it.
        curAmmo = MaxAmmo;
        anim.SetInteger("Ammo", MaxAmmo);
        UpdateAmmoText();
    }
    void SetCrossHairTrue()
    {
        // Returns early so repeated calls don't toggle the UI again.
        if (ScopeOn) return;
        ScopeOn = true;
        GameManager.instance.CrossHair.GetChild(0).gameObject.SetActive(false);
        GameManager.instance.CrossHair.GetChild(1).gameObject.SetActive(true);
        player.WeaponCam.SetActive(false);
        // 15 degrees narrows the main camera's view for the scope; SetCrossHairFalse puts it back
        // to 60.
        player.MainCam.fieldOfView = 15;
        cam.Scoped = true;
    }
    void SetCrossHairFalse()
    {
        // Also runs from OnDisable, so putting the gun away while scoped restores the normal
        // crosshair and camera.
        if (!ScopeOn) return;
        ScopeOn = false;
        GameManager.instance.CrossHair.GetChild(0).gameObject.SetActive(true);
        GameManager.instance.CrossHair.GetChild(1).gameObject.SetActive(false);
        player.WeaponCam.SetActive(true);
        player.MainCam.fieldOfView = 60;
        cam.Scoped = false;
    }
    void UpdateAmmoText()
    {
        // Shows the count as, for example, "7 / 30".
        GameManager.instance.AmmoText.text = string.Format("{0} / {1}",curAmmo,MaxAmmo);
    }
}
