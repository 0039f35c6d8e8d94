/*
 * Builds the selected store scene from loaded store data and charges its boards one at a time.
 * Start polls every 0.5 s until StoreData reports it has loaded, then sizes boards to the number
 * of data boards. A chain of coroutines then runs in order: the store prefab is spawned under
 * StoreGroup, one board prefab is spawned and posed per data entry, and after a short pause each
 * board gets its data and is enabled in turn.
 */
using System.Collections;
using System.Collections.Generic;
using StoreManeger;
using UnityEngine;

public class ChargeStore : MonoBehaviour
{
    public Transform StoreGroup;
    public GameObject[] StorePrefabs;

    public Transform boardsGroup;
    public GameObject[] boardPrefabs;
    public static float delayTime = 0.05f;

    public ChargeBoard[] boards;
    public StoreManeger.Board[] storeDataBoards;
    private IEnumerator Start()
    {
        while (!StoreManeger.StoreData.ins.storeDataIsLoaded){
             yield return new WaitForSeconds(0.5f);
        }
            storeDataBoards = StoreManeger.StoreData.ins.theStore.boards;
        boards = new ChargeBoard[storeDataBoards.Length];
        StartCoroutine(LoadStorePrefab());
    }

    

    private IEnumerator LoadStorePrefab()
    {
        
        yield return true;

        Instantiate(FindStorePrefabByName(StoreManeger.Login.ins.Selected_Store), Vector3.zero, Quaternion.identity, StoreGroup);
        
        StartCoroutine(CreateBoardsInStore(StoreManeger.Login.ins.Selected_Store));
    }

    private IEnumerator CreateBoardsInStore(string StoreName)
    {
        
        yield return true;

        //Instantiate Boards:
        for (int i = 0; i < boards.Length; i++)
        {
            // The prefab name is "Board_" plus the type stored under the 1-based id string, so i =
            // 0 looks up key "1"; position and rotation still come from storeDataBoards[i].
            GameObject newBoard = Instantiate(FindBoardPrefabByName("Board_"+StoreManeger.StoreData.BoardIdDictionary[(i+1).ToString()].type), boardsGroup);
            newBoard.transform.position = storeDataBoards[i].GetPosition();
            newBoard.transform.localEulerAngles = storeDataBoards[i].GetRotation();
            boards[i] = newBoard.GetComponent<ChargeBoard>();
        }

        yield return new WaitForSeconds(.15f);
        
        //Fill Boards Data
        StartCoroutine(StartBoardsCharging());
    }

    private IEnumerator StartBoardsCharging()
    {
         yield return true;
        // Boards are charged one after another: the next one starts only once the current board's
        // enabled flag turns false, checked every delayTime seconds.
        for(int i=0; i<boards.Length ; i++){
           Debug.Log("Charge Board "+i);
            boards[i].theBoard = storeDataBoards[i];
            
            boards[i].enabled = true;
            while(boards[i].enabled){
                yield return new WaitForSeconds(delayTime);
            }
        }
    }

    /// <summary>
    /// Returns the first non-null prefab whose name matches exactly, or null when none does.
    /// </summary>
    public GameObject FindStorePrefabByName(string storeName)
    {  
        foreach (GameObject storePrefab in StorePrefabs)
        {
            if (storePrefab != null && storePrefab.name == storeName)
                return storePrefab;
        }
        return null;
    }

    public GameObject FindBoardPrefabByName(string boardName)
    {  
        foreach (GameObject boardPrefab in boardPrefabs)
        {
            if (boardPrefab != null && boardPrefab.name == boardName)
                return boardPrefab;
        }
        return null;
    }

}
