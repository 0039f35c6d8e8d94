/*
 * Fills a board's shelves one after another. Each ChargeShelf receives the board's shelf data at
 * the same index but keeps its own w, h and d strings. The shelf is then enabled and polled every
 * ChargeStore.delayTime seconds until it disables itself. The board then disables itself, so
 * enabling it again reruns the fill.
 */
using LitJson;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace StoreManeger
{
    public class ChargeBoard : MonoBehaviour
    {
        public ChargeShelf[] shelves;
        public Board theBoard;
        public int maxShelves;

        void Start()
        {
        }
        private void OnEnable()
        {
            StartCoroutine(FillBoard());
        }

        IEnumerator FillBoard()
        {
            yield return true;
            // shelves needs at least as many entries as theBoard.shelves.
            for (int j = 0; j < theBoard.shelves.Length; j++)
            {
                string oldW = shelves[j].theShelf.w;
                string oldH = shelves[j].theShelf.h;
                string oldD = shelves[j].theShelf.d;
                shelves[j].theShelf = theBoard.shelves[j];
                shelves[j].theShelf.w = oldW;
                shelves[j].theShelf.h = oldH;
                shelves[j].theShelf.d = oldD;
                shelves[j].enabled = true;
                while (shelves[j].enabled)
                {
                    yield return new WaitForSeconds(ChargeStore.delayTime);
                }
            }
            this.enabled = false;

        }
    }
}
