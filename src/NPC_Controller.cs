using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NPC_Controller : MonoBehaviour
{
    public static NPC_Controller Instance;
    public Transform targetTransfrom;

    [Space]
    [SerializeField] private Transform spawn;

    [SerializeField] private AudioSource _effectSource;

    [Space]
    [SerializeField] private AudioClip _effectClip;

    List<GameObject> TargetsInside = new List<GameObject>();
    NavMeshAgent agent;

    private void LateUpdate()
    {
        TargetsInside.RemoveAll(target => target == null); // a player that left the game sends no exit
        if(TargetsInside.Count == 0)
        {
            agent.SetDestination(spawn.position);
            return;
        }
        agent.SetDestination(TargetsInside[0].transform.position);
    }

    private void Awake()
    {
        // Singleton of the NPC persisting across all scenes
        if (Instance == null)
        {
            // This will be the first instance created
            Instance = this;
            // Prevent this instance from being destroyed when loading a new scene
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Destroy this instance if one already exists
            Destroy(gameObject);
        }

        targetTransfrom = spawn;

        agent = GetComponent<NavMeshAgent>();
        if(agent == null)
        {
            Debug.Log("There is no navmesh agent...");
        }
    }

    // when any object enter in the trigger
    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player") // if the component is the player
        {
            TargetsInside.Add(other.gameObject); // add player to target list

            // start sound if not already playing
            if (!_effectSource.isPlaying)
            {
                _effectSource.loop = true;
                PlaySound(_effectClip);
            }

            targetTransfrom = other.transform; // set target position
        }
    }

    // when any object exit the trigger
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player") // if the component is the player
        {
            TargetsInside.Remove(other.gameObject); // remove the player from targets list

            // if there is no more players in the trigger, his stops and return go the spawn
            if (TargetsInside.Count == 0)
            {
                _effectSource.loop = false;
                _effectSource.Stop();

                targetTransfrom = spawn;
                agent.SetDestination(spawn.position);
            }
        }
    }

    public void PlaySound(AudioClip clip)
    {
        _effectSource.PlayOneShot(clip);
    }
}
