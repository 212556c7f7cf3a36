using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleManager : MonoBehaviour
{
    public void LoadMap(GameObject Map)
    {
        //InGame 신 불러오기
        //그전에 TitleManager 를 Destory X 시킴
        DontDestroyOnLoad(gameObject);

        SceneManager.LoadScene("InGame");

        //GameManager가 생기면 맵을 교체하고 TitleManager 제거
        StartCoroutine(GenerateMapAndDestroy(Map));
    }

    IEnumerator GenerateMapAndDestroy(GameObject Map)
    {
        //Unity 맵 불러오기 기다리고
        yield return new WaitUntil(()=> GameManager.instance != null);

        //이전 맵 제거 후 GameManager.Map 교체
        Destroy(GameManager.instance.Map);
        GameManager.instance.Map = Instantiate(Map, Vector3.zero, Quaternion.identity);

        //맵마다 다른 시스템
        GameManager.instance.CreativeMode = Map.name.Equals("Sandbox");

        //Item 인벤토리 clear
        if (Map.name.Equals("stadium"))
        {
            GameManager.instance.DoWave = true;
            GameManager.instance.ClearInventory();
            yield return new WaitForEndOfFrame();
            GameManager.instance.GiveItem(0, false, ObjManager.instance.HG1Prf, GameManager.instance.ItemImage[2], true);
        }
        else if (Map.name.Equals("island"))
        {
            GameManager.instance.ClearInventory();
        }

        //한 프레임 기다린 후 멈춘 시간 복구
        yield return new WaitForEndOfFrame();
        // Only a near-zero time scale is restored, so values of 0.1 or more are kept.
        if (Time.timeScale < .1f)
        {
            Time.timeScale = 1f;
        }

        //TitleManager 제거
        Destroy(gameObject);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
