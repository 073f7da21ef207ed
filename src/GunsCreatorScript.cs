/*
 * Spawns weapon crates at free spawn points inside the labyrinth and tracks which points are
 * taken. StartGenerateGuns collects points from the labyrinth's tagged children. The master
 * client, or the single-player game, then runs a coroutine that waits and drops one or two random
 * crates; Update starts another batch when the last one has finished. Every drop goes through
 * SpawnCollectableGunOnNetworkRPC, sent buffered to all clients in multiplayer or called directly
 * in single-player, and that method takes the point out of the pool. ReleasePositionRPC puts a
 * crate's point back into the pool.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

public class GunsCreatorScript : Photon.MonoBehaviour
{
    public static GunsCreatorScript ins;
    [Header("Dropping Crates")]
    public List<GameObject> droppingCrates;
    /// <summary>
    /// Free points in labyrinth-local coordinates; a point is removed when a crate uses it and
    /// added back on release.
    /// </summary>
    private List<Vector3> gunsSpawnPositions = new List<Vector3>();
    /// <summary>
    /// Live crates, added only in single-player mode.
    /// </summary>
    private List<CrateGunsScript> spawnedPositions = new List<CrateGunsScript>();

    /// <summary>
    /// Each spawned crate's name gets the next number (0, 1, 2...), so no two spawned crates get
    /// the same name.
    /// </summary>
    private int nameTail = 0;
    void Awake()
    {
        ins = this;
    }

    private int gunsCount;
    private int positionsCount;
    void Start()
    {
        gunsCount = droppingCrates.Count;
        positionsCount = gunsSpawnPositions.Count;
    }

    /// <summary>
    /// Scans the crates linearly by 2D distance and returns null when none are tracked, which is
    /// always the case in multiplayer.
    /// </summary>
    public Transform ClosestGunCrateTransform(Vector3 myPos)
    {
        float minDistance = float.MaxValue;
        Transform closestTransform = null;

        foreach (var crate in spawnedPositions)
        {
            float distance = Vector2.Distance(crate.transform.position, myPos);
            if (distance < minDistance)
            {
                minDistance = distance;
                closestTransform = crate.transform;
            }
        }

        return closestTransform;
    }

    private IEnumerator WaitAndCreateWeapon(float duration)
    {
        yield return new WaitForSeconds(duration);

        // A roll above 0.6 gives two crates, so a batch has two crates about 40% of the time.
        int count = UnityEngine.Random.Range(0f,1f) > 0.6f ? 2 : 1;
		for(int i=0; i<count; ++i)
		{
			if(gunsSpawnPositions.Count > 0)
			{ 
				// Indices go out as bytes, so they only make sense while there are fewer than 256
				// prefabs and points.
				byte randomGun = (byte)UnityEngine.Random.Range(0,  gunsCount);
                byte randomPosition = (byte)UnityEngine.Random.Range(0, gunsSpawnPositions.Count);

                if (!ManagerScript.ins.isSinglePlayerMode) 
                {
                    GetComponent<PhotonView>().RPC("SpawnCollectableGunOnNetworkRPC", PhotonTargets.AllBuffered, randomGun, randomPosition);
                }
                else 
                {
                    SpawnCollectableGunOnNetworkRPC(randomGun, randomPosition);
                }

                // The flag is cleared after the batch's last crate, which lets Update schedule the
                // next batch 6–9 s later. Crates within one batch are 0.6–1 s apart.
                if (i == count - 1)
                {
                    alreadyStartCoroutine = false;
                }
                else
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0.6f, 1f));
                }
            }
            else
            {
                // With the pool empty the flag stays set, so Update does not restart generation
                // until ReleasePositionRPC frees a point.
                noFreePositions = true;
            }
        }

    }
    private bool canCreateGuns;
    private bool noFreePositions;
    private bool alreadyStartCoroutine;
    private GameObject labyrinth;
    public void StartGenerateGuns()
    {
        // Loops in the same frame until a Labyrinth-tagged object exists. Spawn markers are stored
        // by local position and then removed from the scene.
        while(labyrinth == null)
        {
            labyrinth = GameObject.FindGameObjectWithTag("Labyrinth");
            if(labyrinth != null)
            {
                foreach(Transform child in labyrinth.transform)
                {
                    if(child.tag.Equals("GunSpawnPosition"))
                    {
                        gunsSpawnPositions.Add(child.localPosition);
                        Destroy(child.gameObject);
                    }
                }
            }
        }

        // Only the master client or single-player generates crates; other clients receive them
        // through the RPC.
        if (ManagerScript.ins.isSinglePlayerMode || PhotonNetwork.isMasterClient)
        {
            alreadyStartCoroutine = true;
            StartCoroutine(WaitAndCreateWeapon(UnityEngine.Random.Range(1f, 2f)));
        }
        canCreateGuns = true;
    }

    public void ReleasePosition(CrateGunsScript crate)
    {
        if (!ManagerScript.ins.isSinglePlayerMode)
        {
            // In multiplayer the release is broadcast buffered, so every client's pool gets the
            // point back.
            GetComponent<PhotonView>().RPC("ReleasePositionRPC", PhotonTargets.AllBuffered, crate.transform.localPosition);
        }
        else
        {
            spawnedPositions.Remove(crate);
            ReleasePositionRPC(crate.transform.localPosition);
        }
    }

    [PunRPC]
    private void ReleasePositionRPC(Vector3 pos)
    {
        // Ends a stall: the pool was empty because no points were free, so clearing both flags
        // lets Update start a new batch.
        if(gunsSpawnPositions.Count == 0 && noFreePositions)
        {
            noFreePositions = false;
            alreadyStartCoroutine = false;
        }
        gunsSpawnPositions.Add(pos);
    }

    [PunRPC]
    private void SpawnCollectableGunOnNetworkRPC(byte randomGun, byte randomPosition)
    {
        // Drops indices past the end of either list. For example, with 3 free points only indices
        // 0–2 are accepted.
        if (randomPosition + 1 > gunsSpawnPositions.Count || randomGun >= droppingCrates.Count)
        {
            return;
        }
        Vector3 randomVector = gunsSpawnPositions[randomPosition]; // instantiate
        GameObject droppedCrate = Instantiate(droppingCrates[randomGun], Vector3.zero, Quaternion.identity);
        droppedCrate.transform.SetParent(labyrinth.transform);
        droppedCrate.transform.localPosition = randomVector;
        droppedCrate.transform.localScale = Vector3.one;
        droppedCrate.name += nameTail.ToString();
        nameTail++;
        // The crate's PhotonView is removed, so each client's copy is purely local.
        Destroy(droppedCrate.GetComponent<PhotonView>()); 

        if (ManagerScript.ins.isSinglePlayerMode)
        {
            spawnedPositions.Add(droppedCrate.GetComponent<CrateGunsScript>());
        }

        //distroy the random vector in array
        gunsSpawnPositions.RemoveAt(randomPosition);

    }

    void Update()
    {
        if (canCreateGuns)
        {
            if (ManagerScript.ins.isSinglePlayerMode || PhotonNetwork.isMasterClient)
            {
                if (!alreadyStartCoroutine)
                {
                    alreadyStartCoroutine = true;
                    StartCoroutine(WaitAndCreateWeapon(UnityEngine.Random.Range(6f, 9f)));
                }
            }
        }
    }
}
