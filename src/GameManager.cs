/*
 * Central scene controller reached through the static instance field. It owns hotbar and inventory
 * slots, player health and the death panel, pause and cursor-lock state, the in-game editor for
 * ObjScript commands, enemy waves and the boss health bar. Update turns the scroll wheel and
 * number keys into a hotbar index, and moveQuickBar swaps the held gun to match the selected slot.
 * Cursor lock changes only through SetCursorLocked, which also toggles camera control. Waves and
 * the boss bar are self-rescheduling loops started in Awake, one a coroutine and one an Invoke.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first GameManager to wake; later ones leave it as is.
    /// </summary>
    public static GameManager instance;
    public static GameManager Instance
    {
        get
        {
            if (instance == null)
            {
                return null;
            }
            else
            {
                return instance;
            }
        }
    }

    /// <summary>
    /// Selected hotbar slot, kept in 0–4.
    /// </summary>
    [HideInInspector] public int index = 2;
    /// <summary>
    /// Continuous selector clamped to 0–5; its integer part is the slot the wheel points at.
    /// </summary>
    float scrollTemp = 2.5f;//스크롤휠 2.5로 시작

    [HideInInspector] public bool Paused;
    /// <summary>
    /// Lock state saved by SetPause(true) and restored by SetPause(false).
    /// </summary>
    bool PausePreviousCursorLockState;


    [HideInInspector] public bool cursorLocked = true;
    public bool CreativeMode;

    public PlayerMove Player;
    public CameraControll camcontroll;

    public Transform PausePannel;
    public GameObject DeathPanel;
    public Transform Inventory;
    public Transform Hotbar;
    public TextMeshProUGUI HpText;
    public bool DoWave;
    public int PlayerMaxHealth;
    int PlayerCurHealth;

    public Transform ObjScriptEdit;
    public Transform CrossHair;
    public Transform Notifier;

    public Image HpImage;
    public Image BossHpImage;
    public TextMeshProUGUI AmmoText;

    Transform content;
    [HideInInspector] public Transform curGun;

    [HideInInspector] public ObjScript curHealthBarTargetBoss;

    public GameObject SlotItem;

    public Sprite[] ItemImage;

    public GameObject[] GunDrops;
    public GameObject Map;

    public int Enemycount;
    public int Wave;

    [HideInInspector] public List<EnemyBase> BossList;

    ObjScript ScriptEditTarget;
    float FPSdeltaTime;

    private void Awake()
    {
        if (instance == null)
            instance = this;

        // Time.timeScale persists across scene loads, so this undoes a 0 that SetPause may have
        // left.
        Time.timeScale = 1;

        // Container for editor lines; AddNewLine parents lines here and EndScriptEditing reads
        // them back in order.
        content = ObjScriptEdit.GetChild(0).GetChild(0);

        PlayerCurHealth = PlayerMaxHealth;

        // Uses the same highlight colour as moveQuickBar gives the selected slot.
        Hotbar.GetChild(index).GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 0.5f);

        // ShowBossHealth reschedules itself every second from here on.
        Invoke("ShowBossHealth", 1);
        StartCoroutine(WaveStart());
    }


    private void Update()
    {
        // Wheel input is scaled by 5 and clamped to 0–5. While its integer part differs from
        // index, the selection steps one slot toward it per frame. For example, scrollTemp 3.2
        // with index 2 selects slot 3.
        scrollTemp += Input.GetAxis("Mouse ScrollWheel") * 5;
        scrollTemp = Mathf.Clamp(scrollTemp, 0, 5);

        if ((int)scrollTemp > index)
        {
            // Keeps index at most 4 even though the clamp allows 5.0.
            if (index < 4)
                moveQuickBar(index + 1);
        }
        else if ((int)scrollTemp < index)
        {
            if (index > 0)
                moveQuickBar(index - 1);
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            moveQuickBar(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            moveQuickBar(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            moveQuickBar(2);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            moveQuickBar(3);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            moveQuickBar(4);
        }

        // Escape only pauses; nothing in Update unpauses.
        if(Input.GetKeyDown(KeyCode.Escape) && !Paused)
        {
            SetPause(true);
        }

        if(Input.GetKeyDown(KeyCode.E) && !Paused)
        {
            // E opens the inventory while the cursor is locked and closes it only if it is open.
            // So E does nothing while the cursor is free for another reason, such as the script
            // editor.
            if (cursorLocked)
            {
                Inventory.gameObject.SetActive(true);
                SetCursorLocked(false);
            }
            else if (Inventory.gameObject.activeSelf)
            {
                // Re-selecting the current slot equips whatever was moved into it while the
                // inventory was open.
                moveQuickBar(index);
                Inventory.gameObject.SetActive(false);
                SetCursorLocked(true);
            }
        }
        // Moving average of unscaled frame time with weight 0.1, so the readout is smooth and
        // still updates while timeScale is 0.
        FPSdeltaTime += (Time.unscaledDeltaTime - FPSdeltaTime) * 0.1f;
    }

    private void OnGUI()
    {
        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 40, Screen.width, Screen.height * 0.02f);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = (int)(Screen.height * 0.03f);
        style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
        // For example, an averaged frame time of 0.02 s shows "50 fps"; the "0." format drops
        // decimals.
        float fps = 1.0f / FPSdeltaTime;
        string text = string.Format("{0:0.} fps", fps);
        GUI.Label(rect, text, style);
    }

    /// <summary>
    /// Changes the selected slot and rebuilds the held gun. The old gun is hidden and moved under
    /// this manager. If the new slot holds a gun item, a fresh instance of that item's object is
    /// mounted under the camera.
    /// </summary>
    void moveQuickBar(int moveto)
    {

        Hotbar.GetChild(index).GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        index = moveto;
        Transform HandTransform = Hotbar.GetChild(index);
        HandTransform.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 0.5f);
        // Resyncs the accumulator after key selection. Pressing 5 (index 4) with scrollTemp 1.3
        // sets it to 4.5, so the wheel does not pull the selection back. Wheel-driven changes
        // already fall inside the range and are left alone.
        if (scrollTemp < index || scrollTemp > index + 1)
            scrollTemp = index + 0.5f;
        Transform CamTransform = camcontroll.transform;


        // The weapon camera and ammo display stay off unless a new gun is mounted below.
        if (curGun != null)
        {
            curGun.gameObject.SetActive(false);
            curGun.SetParent(transform);
            curGun = null;
            Player.WeaponCam.SetActive(false);
            AmmoText.transform.parent.gameObject.SetActive(false);
        }

        if (HandTransform.childCount > 0)
        {
            // Expects the slot's child to carry InventoryItem, as GiveItem creates it.
            InventoryItem Item = HandTransform.GetChild(0).GetComponent<InventoryItem>();

            // Non-gun items leave the hand empty.
            if(Item.isGun)
            {
                GameObject NewObj = ObjManager.instance.makeObj(Item.curObj, Vector3.zero);
                Transform NewTransform = NewObj.transform;


                NewTransform.SetParent(CamTransform);
                NewTransform.localScale = Vector3.one;
                // Fixed local pose just below the camera.
                NewTransform.localPosition = new Vector3(0, -0.5f, 0.05f);
                NewTransform.localRotation = Quaternion.identity;

                curGun = NewTransform;
                Player.WeaponCam.SetActive(true);
                AmmoText.transform.parent.gameObject.SetActive(true);


            }
        }


    }

    public void GetDamage(int Dmg)
    {
        // Damage is ignored once the death panel is showing.
        if (DeathPanel.activeSelf)
            return;

        // Health can go below zero. For example, with max 100, health 10 taking 15 becomes -5 and
        // the text reads "-5 / 100".
        PlayerCurHealth -= Dmg;

        if (PlayerCurHealth <= 0)
            Death();


        HpImage.fillAmount = (float)PlayerCurHealth / PlayerMaxHealth;

        HpText.text = string.Format("{0} / {1}", PlayerCurHealth, PlayerMaxHealth);
    }

    void Death()
    {
        DeathPanel.SetActive(true);
        // Also disables camera control through SetCursorLocked.
        SetCursorLocked(false);
    }

    /// <summary>
    /// The only place cursorLocked changes; Update and SetPause read it.
    /// </summary>
    void SetCursorLocked(bool value)
    {
        if (value)
        {
            camcontroll.enabled = true;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;

            cursorLocked = true;
        }
        else
        {
            // Clears pending Walk and Aim triggers on the held gun's Animator whenever the cursor
            // is freed.
            if (curGun != null)
            {
                Animator curGunAnimator = curGun.GetComponent<Animator>();

                curGunAnimator.ResetTrigger("Walk");
                curGunAnimator.ResetTrigger("Aim");
            }
            camcontroll.enabled = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            cursorLocked = false;
        }
    }

    /// <summary>
    /// Stops the target's coroutines, then creates one editor line per stored command. Commands and
    /// CommandIndents are read in parallel, so CommandIndents needs at least as many entries as
    /// Commands.
    /// </summary>
    public void OpenScriptEditing(ObjScript target)
    {
        SetCursorLocked(false);
        ObjScriptEdit.gameObject.SetActive(true);

        ScriptEditTarget = target;

        ScriptEditTarget.StopAllCoroutines();
        for (int i = 0; i < ScriptEditTarget.Commands.Count; i++)
        {
            AddNewLine(ScriptEditTarget.Commands[i], ScriptEditTarget.CommandIndents[i]);
        }


    }

    public void AddNewEmptyLine()
    {
        AddNewLine("", 0);
    }
    public void AddNewLine(string text, int indent)
    {
        GameObject commandline = ObjManager.instance.makeObj(ObjManager.instance.commandLinePrf, content.position);
        Transform InputFieldObject = commandline.transform;
        EditCommandLine editCommandLine = commandline.GetComponent<EditCommandLine>();

        InputFieldObject.SetParent(content);
        InputFieldObject.localScale = Vector3.one;
        editCommandLine.IndentCount = indent;
        editCommandLine.InputField.GetComponent<InputField>().text = text;
        // Each indent level removes 15 px from a 600 px width; indent 2 gives 570 × 30.
        editCommandLine.InputField.sizeDelta = new Vector2(600 - indent * 15, 30);
    }


    public void EndScriptEditing()
    {
        ScriptEditTarget.Commands.Clear();
        ScriptEditTarget.CommandIndents.Clear();
        // Count is read first because each pass moves a line out of content and childCount
        // shrinks.
        int count = content.childCount;
        for (int i = 0; i < count; i++)
        {
            // Always index 0: the previous line was just reparented away, so the next one has
            // shifted into first place. This keeps the text order and the indents unchanged.
            Transform OneLine = content.GetChild(0);
            ScriptEditTarget.Commands.Add(OneLine.GetChild(0).GetComponent<InputField>().text);
            ScriptEditTarget.CommandIndents.Add(OneLine.GetComponent<EditCommandLine>().IndentCount);

            // Lines are hidden under this manager rather than destroyed.
            OneLine.SetParent(transform);
            OneLine.gameObject.SetActive(false);
        }
        // An empty script leaves the object idle, since its coroutines were stopped when editing
        // began.
        if (ScriptEditTarget.Commands.Count > 0)
            ScriptEditTarget.StartRunningCommands();

        ScriptEditTarget = null;
        SetCursorLocked(true);
        ObjScriptEdit.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pausing saves the lock state, frees the cursor and stops time. Unpausing restores the saved
    /// state, so a pause opened from the inventory returns to a free cursor.
    /// </summary>
    public void SetPause(bool Pause)
    {
        Paused = Pause;
        if (Pause)
        {
            PausePreviousCursorLockState = cursorLocked;
            SetCursorLocked(false);

            PausePannel.gameObject.SetActive(true);
            Time.timeScale = 0;

        }

        else
        {
            SetCursorLocked(PausePreviousCursorLockState);

            PausePannel.gameObject.SetActive(false);
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Destroys the item in every occupied hotbar and inventory slot; the held gun instance is not
    /// touched.
    /// </summary>
    public void ClearInventory()
    {
        for (int i = 0; i < Hotbar.childCount; i++)
        {
            if (Hotbar.GetChild(i).childCount > 0)
            {
                Destroy(Hotbar.GetChild(i).GetChild(0).gameObject);
            }
        }
        for (int i = 0; i < Inventory.childCount; i++)
        {
            if (Inventory.GetChild(i).childCount > 0)
            {
                Destroy(Inventory.GetChild(i).GetChild(0).gameObject);
            }
        }
    }

    /// <summary>
    /// First empty hotbar slot wins, then the first empty inventory slot; if every slot is full it
    /// only logs.
    /// </summary>
    public void GiveItemAuto(GameObject obj, Sprite Image, bool isGun)
    {
        for (int i = 0; i < Hotbar.childCount; i++)
        {
            if (Hotbar.GetChild(i).childCount == 0)
            {
                GiveItem(i, false, obj, Image, isGun);
                return;
            }
        }
        for (int i = 0; i < Inventory.childCount; i++)
        {
            if (Inventory.GetChild(i).childCount == 0)
            {
                GiveItem(i, true, obj, Image, isGun);
                return;
            }
        }
        print("Something Went Wrong, Please Check");

    }
    /// <summary>
    /// A slot counts as free when its child count is not 1. An out-of-range index or an occupied
    /// slot falls through to the log line.
    /// </summary>
    public void GiveItem(int SlotIndex, bool InInventory, GameObject obj, Sprite Image, bool isGun)
    {
        if (!InInventory)
        {
            if (Hotbar.childCount > SlotIndex)//Hotbar에
            {
                if (Hotbar.GetChild(SlotIndex).childCount != 1)//비어있다면
                {
                    GameObject newItem = Instantiate(SlotItem);
                    newItem.transform.SetParent(Hotbar.GetChild(SlotIndex));
                    // SetParent keeps the world position by default, so the local position is
                    // zeroed to centre the item in its slot.
                    newItem.transform.localPosition = Vector3.zero;
                    newItem.GetComponent<Image>().sprite = Image;
                    InventoryItem Item = newItem.GetComponent<InventoryItem>();

                    Item.curObj = obj;
                    Item.isGun = isGun;
                    return;
                }

            }

        }
        else
        {
            if (Inventory.childCount > SlotIndex)//Inventory에
            {
                if (Inventory.GetChild(SlotIndex).childCount != 1)//비어있다면
                {
                    GameObject newItem = Instantiate(SlotItem);
                    newItem.transform.SetParent(Inventory.GetChild(SlotIndex));
                    newItem.transform.localPosition = Vector3.zero;
                    newItem.GetComponent<Image>().sprite = Image;
                    InventoryItem Item = newItem.GetComponent<InventoryItem>();

                    Item.curObj = obj;
                    Item.isGun = isGun;
                    return;
                }

            }

        }
        print("Something Went Wrong, Please Check");
    }


    /// <summary>
    /// Runs one wave per call and restarts itself after every spawned enemy is gone.
    /// </summary>
    IEnumerator WaveStart()
    {
        int SpawnEnemyCost;
        Transform EnemyPosGroup;

        yield return new WaitForEndOfFrame();


        // Checked once after the first frame ends; with DoWave off no wave ever starts.
        if (!DoWave)
            yield break;


        yield return new WaitForSeconds(5);


        Wave++;
        ShowNotification(string.Format("웨이브 {0}", Wave));

        // The budget grows by 8 per wave: wave 1 gets 17, wave 5 gets 49.
        SpawnEnemyCost = Wave * 8 + 9;

        EnemyPosGroup = Map.transform.GetChild(0);



        while (SpawnEnemyCost > 0)
        {
            GameObject EnemyPrefab = null;
            // Rolls 1–100. The outcomes are 25% Crawl1 (cost 5), 25% Drone1 (cost 4), 10% Drone2
            // (cost 12), and 40% Striker1 (cost 25) from wave 5 on. Before wave 5 that last 40%
            // spends 1 budget and rerolls without spawning.
            switch (Random.Range(1, 101))
            {
                case int n when (n <= 25):
                    EnemyPrefab = ObjManager.instance.Crawl1Prf;
                    SpawnEnemyCost -= 5;
                    break;

                case int n when (n <= 50):
                    EnemyPrefab = ObjManager.instance.Drone1Prf;
                    SpawnEnemyCost -= 4;
                    break;

                case int n when (n <= 60):
                    EnemyPrefab = ObjManager.instance.Drone2Prf;
                    SpawnEnemyCost -= 12;
                    break;

                default:
                    if(Wave >= 5)
                    {
                        EnemyPrefab = ObjManager.instance.Striker1Prf;
                        SpawnEnemyCost -= 25;
                    }
                    else
                    {
                        SpawnEnemyCost--;
                        continue;
                    }
                    break;
            }

            // A pick that overdraws the budget ends spawning without placing it. With 4 left,
            // Drone1 reaches 0 and still spawns, while Crawl1 reaches -1 and does not.
            if (SpawnEnemyCost < 0)
            {
                break;
            }
            else
            {
                // Picks a random spawn point among the children of the map's first child.
                Transform NewEne = ObjManager.instance.makeObj(EnemyPrefab, EnemyPosGroup.GetChild(Random.Range(0, EnemyPosGroup.childCount)).position).transform;
                // Subtracting the first child's local offset puts that child, not the root, on the
                // spawn point.
                NewEne.position -= NewEne.GetChild(0).localPosition;//몹마다 명칭 다르니, 첫째 자식 기준으로
            }
            // At most one spawn per frame.
            yield return new WaitForEndOfFrame();

        }

        if (Wave % 2 == 0)
        {
            // One of the first ten GunDrops entries, so the array needs at least ten.
            DropGun(GunDrops[Random.Range(0, 10)]);
        }

        // Enemycount rises and falls with EnemyBase enable and disable, so this waits until every
        // spawned enemy has been disabled.
        yield return new WaitUntil(() => { return Enemycount <= 0; });

        StartCoroutine(WaveStart());
    }

    void DropGun(GameObject obj)
    {
        // Placed at (0, 1, 0) with a random orientation.
        GameObject gun = ObjManager.instance.makeObj(obj, Vector3.up);
        gun.transform.Rotate(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
    }

    void ShowNotification(string text)
    {
        Notifier.gameObject.SetActive(true);
        // Rebind resets the Animator so the notice animation replays each time.
        Notifier.GetComponent<Animator>().Rebind();
        Notifier.GetChild(0).GetComponent<TextMeshProUGUI>().text = text;
    }

    /// <summary>
    /// Runs once a second. It drops inactive bosses, finds the nearest one by squared dirVec, and
    /// shows or hides the bar.
    /// </summary>
    void ShowBossHealth()
    {

        // The index advances only when nothing is removed, so the element that shifts into place
        // is not skipped.
        for (int i = 0; i < BossList.Count;)
        {
            if(BossList[i].gameObject.activeInHierarchy == false)
            {
                BossList.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        if (BossList.Count == 0)
        {
            curHealthBarTargetBoss = null;
            BossHpImage.transform.parent.gameObject.SetActive(false);
            Invoke("ShowBossHealth", 1);
            return;
        }

        // Starting at 1000 means a boss counts as nearest only within about 31.6 units; if none
        // is, targetIndex stays 0.
        float tempSqrMagnitude = 1000;
        int targetIndex = 0;

        for (int i = 0; i < BossList.Count; i++)
        {
            if (BossList[i].dirVec.sqrMagnitude < tempSqrMagnitude)
            {
                tempSqrMagnitude = BossList[i].dirVec.sqrMagnitude;
                targetIndex = i;

            }
        }
        if (curHealthBarTargetBoss == null)
            curHealthBarTargetBoss = BossList[targetIndex].GetComponent<ObjScript>();

        // The bar moves to the nearest boss when it is within 20 units or the target has gone;
        // otherwise it keeps its target and last fill.
        if (tempSqrMagnitude < 20 * 20 || curHealthBarTargetBoss.gameObject.activeInHierarchy == false)
        {
            // The flag moves from the old target to the new one.
            curHealthBarTargetBoss.BossHpBarTarget = false;

            curHealthBarTargetBoss = BossList[targetIndex].GetComponent<ObjScript>();

            curHealthBarTargetBoss.BossHpBarTarget = true;

            BossHpImage.fillAmount = (float)curHealthBarTargetBoss.curHealth / curHealthBarTargetBoss.maxHealth;
        }

        BossHpImage.transform.parent.gameObject.SetActive(true);

        Invoke("ShowBossHealth", 1);
    }
    public void GoTitle()
    {
        // Loads by scene name, so a scene called Title must be in the build.
        SceneManager.LoadScene("Title");
    }
}
