/*
 * Builds the end screen. Each player's character is placed on its own pillar. After a staggered
 * delay, a surviving player's pillar rises for uptime seconds at a speed proportional to their
 * completed objectives, while a killed player's character plays its death animation and sound
 * instead. Pressing A on the first controller returns to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using InputSystem;
using UnityEngine;
using PlayerInstance;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class EndScreenManager : MonoBehaviour
{
    public GameObject[] pillarTops;
    public GameObject[] lights;
    public Finish.FinishData data;
    [SerializeField]
    private ControllerManager m_controllerManager;
    public float speed = 0.5f;
    public float uptime = 1.0f;
    [SerializeField]
    private AudioMixerGroup liveSFXGroup, deathSFXGroup;

    // Start is called before the first frame update
    void Start()
    {
        // Player i uses pillarTops[i] and lights[i], so both arrays need at least as many entries
        // as there are players.
        for (int i = 0; i < data.PlayerDatas.Count; i++)
        {
            int objectives = 0;
            if (!data.PlayerDatas[i].PlayerKilled)
            {
                for (int j = 0; j < data.PlayerDatas[i].Objectives.Length; j++)
                {
                    if (data.PlayerDatas[i].Objectives[j].completed)
                    {
                        objectives++;
                    }
                }
            }

            Debug.Log("create player " + i);
            GameObject character = Instantiate(data.PlayerDatas[i].Character, pillarTops[i].transform.position,
            data.PlayerDatas[i].Character.transform.rotation);
            // The player index doubles as the time offset. With speed 0.5, three completed
            // objectives and an uptime of 1, the pillar rises about 1.5 units.
            StartCoroutine(MoveUp(pillarTops[i], speed * objectives, uptime, i, data.PlayerDatas[i].PlayerKilled, character.GetComponent<Animator>()));
            character.GetComponent<SetDatHatUp>().SetHat(data.PlayerDatas[i].Hat);
            // Parenting to the pillar top makes the character follow when MoveUp moves the top's
            // parent.
            character.transform.SetParent(pillarTops[i].transform);


        }


    }

    // Update is called once per frame
    void Update()
    {
        if (m_controllerManager.GetButtonDownForIndex("aButton", 0))
        {
            SceneManager.LoadScene("Menu");
        }
    }



    IEnumerator MoveUp(GameObject o, float speed, float duration, float timeoffset, bool isdead, Animator anim)
    {
        // Stagger: player 0 starts after 1 s, player 1 after 2.5 s and player 2 after 4 s.
        yield return new WaitForSeconds(timeoffset * 1.5f + 1);
        if (!isdead)
        {
            lights[(int)timeoffset].SetActive(true);
            SFX.Instance.PlayGlobal(liveSFXGroup);
            Debug.Log("start transform");
            float startTime = Time.time;
            while (startTime + duration > Time.time)
            {
                o.transform.parent.position += Vector3.up * speed * Time.deltaTime;
                yield return null;
            }
        }
        else
        {
            anim.SetTrigger("Die");
            SFX.Instance.PlayGlobal(deathSFXGroup);
        }
    }
}
