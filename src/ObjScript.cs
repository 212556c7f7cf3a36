/*
 * Gives a map object health, defence and a small line-based script. StartRunningCommands launches
 * a coroutine that walks Commands, using the matching CommandIndents entry as nesting depth, then
 * waits commandDelay and starts over. Damage from either public GetDamage overload sets a hit flag
 * that an "if hit" line reads, and the flag is cleared after each full pass. Health at zero, a
 * fall below y = -30 (checked every five seconds from OnEnable) or a "destroy" line deactivates
 * the object. OnDisable then clears velocity, commands and any health bar so the instance can be
 * enabled again from a clean state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//임시 맵 오브젝트 스크립트
public class ObjScript : MonoBehaviour
{
    /// <summary>
    /// Commands and CommandIndents are parallel lists: each command needs an indent at the same
    /// index, because ExecuteCommands reads both by the same i.
    /// </summary>
    public List<string> Commands = new List<string>();
    public List<int> CommandIndents = new List<int>();

    public float commandDelay = 0.05f;
    public int maxHealth, Defence;
    [HideInInspector]
    public int curHealth;
    /// <summary>
    /// Deepest indent currently allowed to run; lines indented further than this are skipped.
    /// </summary>
    int curIndent;
    /// <summary>
    /// Set by any damage, read by "if hit" lines, and reset to false at the end of every command
    /// pass.
    /// </summary>
    bool Gunhit;
    public Rigidbody rigid;
    GameObject HpBar;

    public bool ExplodeOnDestroy;
    public bool useBossHpBar;
    [HideInInspector]
    public bool BossHpBarTarget;

    private void OnEnable()
    {
        // Health is refilled on every enable, so a reused instance starts full.
        curHealth = maxHealth;

        StartCoroutine(DestroyWhenFall());
    }
    private void OnDisable()
    {
        if(BossHpBarTarget)
        {
            BossHpBarTarget = false;
        }

        //리지드바디가 있으면 속도 초기화
        if (rigid != null)
        {
            rigid.velocity = Vector3.zero;
        }

        //커멘드가 남아있으면 초기화
        Commands.Clear();
        CommandIndents.Clear();

        //체력바가 아직 있으면 사라지기
        if (HpBar != null)
        {
            HpBar.SetActive(false);
            HpBar = null;
        }
    }

    public void GetDamage(int Dmg, Vector3 pos)
    {
        GetDamage(Dmg, pos, true);
    }
    public void GetDamage(int Dmg)
    {
        GetDamage(Dmg, Vector3.zero, false);
    }
    void GetDamage(int Dmg, Vector3 pos, bool PrintDmgText)
    {
        //Gun 이랑 상호작용하기 위한 변수
        Gunhit = true;
        // At least 1 damage always gets through: with Defence 3, a hit of 5 deals 2 and a hit of 2
        // deals 1.
        if (Defence >= Dmg) Dmg = 1;
        else Dmg -= Defence;
        curHealth -= Dmg;

        //대미지 텍스트 출력
        if(PrintDmgText)
        {
            GameObject TMP = ObjManager.instance.makeObj(ObjManager.instance.DamageTextPrf, pos);
            TMP.GetComponent<DamageText>().Setup(Dmg);
        }
        //보스 체력바면 바 조절
        if(BossHpBarTarget)
        {
            GameManager.instance.BossHpImage.fillAmount = (float)curHealth/maxHealth;
        }

        //체력이 0이하면 죽기
        if (curHealth <= 0)
        {
            //폭발
            if (ExplodeOnDestroy)
            {
                // When ExplodeOnDestroy is set, an ExplosiveBarrelScript is expected on the same
                // object.
                GetComponent<ExplosiveBarrelScript>().Explode();
            }

            gameObject.SetActive(false);
        }
        //살아있으면 체력바 표시
        else
        {
            if (!BossHpBarTarget)
            {
                // A new bar is taken from ObjManager only when none is held or the held one was
                // deactivated; parenting keeps it following the object.
                if (HpBar == null || !HpBar.activeSelf)
                {
                    HpBar = ObjManager.instance.makeObj(ObjManager.instance.HealthBarPrf, transform.position + Vector3.up);
                    HpBar.transform.SetParent(transform);
                }

                HpBar.GetComponent<HpBar>().Damaged(curHealth, maxHealth);
            }
        }
    }

    public void StartRunningCommands()
    {
        StartCoroutine(ExecuteCommands());
    }
    IEnumerator ExecuteCommands()
    {
        // Each pass starts at depth 0, so only unindented lines run until an "if hit" opens a
        // deeper block.
        curIndent = 0;

        for (int i = 0; i < Commands.Count; i++)
        {
            //현재 들여쓰기보다 낮거나 같으면 작동 (아니면 패스)
            if (CommandIndents[i] <= curIndent)
            {
                // Running a shallower line lowers the allowed depth, which closes any block it
                // follows.
                curIndent = CommandIndents[i];

                //스페이스바로 배열
                string[] words = Commands[i].Split(' ');

                //숫자면 true
                bool[] isNumber = new bool[words.Length];
                int k = 0;

                while (k < words.Length)
                {
                    if (k == words.Length) break;

                    if (float.TryParse(words[k], out _))
                    {
                        isNumber[k] = true;
                    }
                    k++;
                }

                //if문이면
                if (words[0].Equals("if"))
                {
                    //맞았으면 안쪽 명령 실행
                    if (words.Length > 1 && words[1].Equals("hit"))
                    {
                        if (Gunhit)
                        {
                            // A hit opens the block one level deeper. With indents [0,1,0] for "if
                            // hit", "fire", "move 0 1 0", both fire and move run.
                            curIndent += 1;
                            continue;
                        }

                        //false 면 같은 레벨까지 와 else 같이 코드로 이동
                        int next = -1;
                        for(int j = i + 1; j < Commands.Count; j++)
                        {
                            if(CommandIndents[j] <= CommandIndents[i])
                            {
                                next = j;
                                break;
                            }
                        }

                        // Without a hit, control jumps to the next line at the if's depth or
                        // shallower (next - 1, because the loop adds one), or the pass ends if
                        // there is none. In the example above, only move runs.
                        if (next < 0) break;
                        i = next - 1;
                    }
                    // Any other if condition runs nothing inside it, because curIndent stays at
                    // the if's depth and its deeper lines are skipped.
                    continue;
                }

                //인수가 한개일때
                if (words.Length == 1)
                {
                    //경우 1) destroy
                    if (words[0].Equals("destroy"))
                    {
                        // Deactivating runs OnDisable at once, which empties both lists, so the
                        // loop's Count check ends the pass.
                        gameObject.SetActive(false);
                    }
                    //경우 2) fire
                    else if (words[0].Equals("fire"))
                    {
                        fire();
                    }
                }
                //인수 2
                else if (words.Length == 2)
                {
                    //경우 1: delay
                    if (words[0].Equals("delay") && isNumber[1])
                    {
                        // "delay N" pauses the pass itself, so the following lines wait N seconds.
                        yield return new WaitForSeconds(float.Parse(words[1]));
                    }
                }
                else if (words.Length == 4)
                {
                    // move, scale and rotate need three numeric arguments; unknown words and other
                    // word counts do nothing.
                    bool check = isNumber[1] && isNumber[2] && isNumber[3];
                    //경우 1: move
                    if (words[0].Equals("move") && check)
                    {
                        move(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
                    }
                    else if (words[0].Equals("scale") && check)
                    {
                        scale(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
                    }
                    else if (words[0].Equals("rotate") && check)
                    {
                        rotate(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]));
                    }
                }
            }
        }

        //한번 작동 끝나면 Hit 초기화
        Gunhit = false;

        yield return new WaitForSeconds(commandDelay);
        // Restarting keeps the script looping while the object is active; Unity stops the
        // coroutine once the object is deactivated.
        StartCoroutine(ExecuteCommands());
    }
    void move(float x, float y, float z)
    {
        // move adds a world-space offset, scale sets an absolute local scale, and rotate turns by
        // the given degrees relative to the current rotation.
        transform.position += new Vector3(x, y, z);
    }
    void scale(float x, float y, float z)
    {
        transform.localScale = new Vector3(x, y, z);
    }
    void rotate(float x, float y, float z)
    {
        transform.Rotate(x, y, z);
    }
    void fire()
    {
        // The bullet appears one unit in front of the object and copies its facing.
        GameObject bullet = ObjManager.instance.makeObj(ObjManager.instance.BulletPrf, transform.position + transform.forward);
        bullet.transform.rotation = transform.rotation;
        BulletScript bulletComponent = bullet.GetComponent<BulletScript>();
        bulletComponent.Damage = 1;
        bulletComponent.isEnemyBullet = true;

        float amount = .5f;
        // Adds a random spread of up to half a degree on the x and y axes.
        bullet.transform.Rotate(Random.Range(-amount, amount), Random.Range(-amount, amount), 0);
    }

    IEnumerator DestroyWhenFall()
    {
        // The first check happens immediately on enable, then every 5 seconds.
        if (transform.position.y < -30) gameObject.SetActive(false);

        //5초마다 체크
        yield return new WaitForSeconds(5);
        StartCoroutine(DestroyWhenFall());
    }
}
