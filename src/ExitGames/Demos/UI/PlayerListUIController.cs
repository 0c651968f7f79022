/*
 * Keeps an on-screen list of the players in the current Photon room, with one item per player ID
 * placed under a hunter or prop container. Joining or leaving a room wipes the list. Joining,
 * player changes and master-client switches schedule a rebuild half a second later, which
 * refreshes existing items, creates new ones and removes those whose players are gone.
 */
using System.Collections.Generic;
using System.Linq;
using Photon;
using UnityEngine;

namespace ExitGames.Demos.UI
{
    public class PlayerListUIController : PunBehaviour
    {
        public Transform PropList;
        public Transform HuntList;
        public GameObject PlayerItemPrefab;

        /// <summary>
        /// Keyed by player ID; UpdateUI uses it to decide whether to refresh, create or remove an
        /// item.
        /// </summary>
        Dictionary<int, PlayerItem> _items = new Dictionary<int, PlayerItem>();


        public void UpdateUI()
        {
            var inRoom = new List<int>();

            foreach (var photonPlayer in PhotonNetwork.playerList)
            {
                if (_items.ContainsKey(photonPlayer.ID))
                {
                    _items[photonPlayer.ID].RefreshData(photonPlayer);
                    // Entries not listed in inRoom are removed below.
                    inRoom.Add(photonPlayer.ID);
                    continue;
                }

                var itemGo = Instantiate(PlayerItemPrefab);
                // Team is read only when the item is created, so a player who later changes team
                // stays under the first container.
                itemGo.transform.SetParent(photonPlayer.GetTeam() == PunTeams.Team.hunter ? HuntList : PropList);
                itemGo.transform.localScale = Vector3.one;

                var item = itemGo.GetComponent<PlayerItem>();
                _items.Add(photonPlayer.ID, item);
                item.RefreshData(photonPlayer);
                item.AnimateRevealItem();

                inRoom.Add(photonPlayer.ID);
            }

            // Reverse() buffers the entries, so removing from the dictionary inside this loop does
            // not break enumeration.
            foreach (var kvp in _items.Reverse())
            {
                if (!inRoom.Contains(kvp.Key))
                {
                    _items[kvp.Key].AnimateRemoveItem();
                    _items.Remove(kvp.Key);
                }
            }
        }

        public void CleanUpList()
        {
            _items = new Dictionary<int, PlayerItem>();
        
            foreach (Transform child in HuntList.transform)
            {
                Destroy(child.gameObject);
            }
        
            foreach (Transform child in PropList.transform)
            {
                Destroy(child.gameObject);
            }
        }

        public override void OnJoinedRoom()
        {
            // The local player becomes hunter only if already listed among hunters, otherwise
            // prop.
            PhotonNetwork.player.SetTeam(PunTeams.PlayersPerTeam[PunTeams.Team.hunter].Any(photonPlayer => Equals(PhotonNetwork.player, photonPlayer)) ? PunTeams.Team.hunter : PunTeams.Team.prop);
        
            CleanUpList();
            // Invoke finds the method by its name string, so renaming UpdateUI silently breaks
            // these calls.
            Invoke("UpdateUI", 0.5f);
        }

        public override void OnLeftRoom()
        {
            CleanUpList();
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            Invoke("UpdateUI", 0.5f);
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            Invoke("UpdateUI", 0.5f);
        }

        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            Invoke("UpdateUI", 0.5f);
        }
    }
}
