/*
 * Spawns passers-by in hourly waves and keeps the role layer drawn in depth order. On the first
 * update and at each hour change it picks a random set of step and lane slots, sized by the
 * location's customer value, the frame's customer rate and a random factor. Every roleSpawnTime
 * seconds of real time, the slots of the next step spawn at their lane's spawn point, and each
 * role either heads to order or walks past. Every role spawned through SpawnRole is tracked in
 * m_roles and updated each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public class RolesCtrl
    {
        [Tooltip("派生路人的间隔时间(s)")] public float roleSpawnTime = 0.5f;
        [Tooltip("路人的点单几率")] public float orderRate = 0.5f;
        public List<Transform> spawnPoints;
        public List<Seat> seats;
        public Customer pfb_role;
        public Transform tr_roleLayer;
        public Transform tr_leftLeave;
        public Transform tr_rigthLeave;
        public Transform tr_order;
        List<Customer> m_roles = new List<Customer>();
        protected static GameManager gm => GameManager.instance;
        protected static Screen_MilkTeaShop shop => Screen_MilkTeaShop.instance;

        public List<Customer> roles => m_roles;

        /// <summary>
        /// Slots form a 60-step by 5-lane grid: x picks the spawn tick and y indexes spawnPoints,
        /// so spawnPoints needs at least 5 entries.
        /// </summary>
        List<Vector2Int> m_rolePosLists;
        float m_roleSpawnTimer;
        int m_roleSpawnStep;

        public void OnInit()
        {
        }

        public void OnShow()
        {
        }

        public void OnHide()
        {
        }

        public void OnUpdate(GameFrameInfo info)
        {
            if (m_rolePosLists == null || info.isHourChanged)
            {
                // Example: customer value 100, rate 0.5 and random factor 1.1 give 55 roles this
                // hour; the cast truncates toward zero.
                var count = (int) (shop.proxy.location.customer * info.customerRate * UnityEngine.Random.Range(0.8f,
                    1.2f));
                var poss = new List<Vector2Int>();
                for (int i = 0; i < 60; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        poss.Add(new Vector2Int(i, j));
                    }
                }

                m_rolePosLists = GameUtil.TakeRandoms(poss, count);
                m_roleSpawnTimer = 0;
                m_roleSpawnStep = 0;
            }

            // The timer is reset to 0, so the first step spawns on the first update after a reset;
            // steps past 59 match no slot, so spawning pauses until the next hour.
            m_roleSpawnTimer -= info.realDeltaTime;
            if (m_roleSpawnTimer <= 0)
            {
                m_roleSpawnTimer = roleSpawnTime;
                m_rolePosLists.Where(item => item.x == m_roleSpawnStep).ToList()
                    .ForEach(item => { SpawnPasserby_OutSide(item); });
                m_roleSpawnStep++;
            }

            var childCount = tr_roleLayer.childCount;
            var list = new List<Transform>(childCount);
            for (int i = 0; i < childCount; i++)
            {
                list.Add(tr_roleLayer.GetChild(i));
            }

            // After sorting highest y first, the reverse loop leaves the highest role as first
            // sibling and the lowest as last, so lower roles draw on top.
            list = list.OrderBy(x => -x.transform.position.y).ToList();

            for (int i = 0; i < childCount; i++)
            {
                list[list.Count - 1 - i].SetAsFirstSibling();
            }

            // Iterates a copy, so role updates can change m_roles without breaking the loop.
            m_roles.ToList().ForEach(item => { item.OnUpdata(info); });
        }

        void SpawnPasserby_OutSide(Vector2Int pos)
        {
            var customer = SpawnRole();
            var roleData = new RoleData()
            {
                id = UnityEngine.Random.Range(0, 32)
            };
            customer.transform.position = spawnPoints[pos.y].position;
            customer.SetUp(roleData);
            // orderRate is the chance that a passer-by heads to order instead of walking past.
            if (UnityEngine.Random.value < orderRate)
            {
                customer.GotoOrder();
                return;
            }

            customer.Passerby();
        }

        public Customer SpawnRole()
        {
            // ClearHand runs on both spawn and despawn, so a reused pooled instance starts
            // empty-handed.
            var customer = gm.mgr_pool.Spawn<Customer>(pfb_role, tr_roleLayer);
            m_roles.Add(customer);
            customer.ClearHand();
            return customer;
        }

        public void DespawnRole(Customer role)
        {
            role.ClearHand();
            gm.mgr_pool.Despawn<Customer>(role);
            m_roles.Remove(role);
        }
    }
}
