/*
 * Loads bonus rows into listArrangeEffect on Awake and decides whether three ships can form a row,
 * and which ship goes in which slot. Each row has three match conditions, and LocateCondition
 * turns each one into a power-sorted list of the ships that meet it. The conditions are reordered
 * so the one with the fewest matches comes first, and a triple nested loop then looks for three
 * different ships that meet all three. Flexible rows need only that; fixed rows also need the
 * ships to already sit in the slots of their conditions. Entry points take either a FleetManager
 * or a list of UID/IDX pairs, and all of them read listArrangeEffect, so Awake must run before any
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class ArrangeEffectCheck : MonoBehaviour
    {
        /// <summary>
        /// Every method indexes into this list, so its order decides which row GetArangeEffectIDX
        /// returns first and the order of the display entries. When it is empty, GetArangeEffectIDX
        /// returns 0 and GetArangeEffectList adds nothing.
        /// </summary>
        public List<CArrangeEffect> listArrangeEffect = new List<CArrangeEffect>();

        public void Awake()
        {
            SQLMainLobbyQuery.GetArrangeEffectData(listArrangeEffect);
        }

        /// <summary>
        /// Checks one row, found by its idx value, against every ship the account owns
        /// (server_ships) rather than a fleet, and writes the result and the chosen ships into
        /// _AEInfo. The idx must belong to a loaded row, because the position FindIndex returns is
        /// used directly as an index.
        /// </summary>
        public void CheckCanLocateByBuffIdx(long _BuffArrayIdx, ref ArrangeEffectItemInfo _AEInfo)
        {
            int BuffIdx = listArrangeEffect.FindIndex((CArrangeEffect _x) => _x.idx == _BuffArrayIdx);

            // One UID/IDX pair per owned ship, in server_ships order; this list is the candidate
            // pool for the search.
            List<ShipUidNIdx> SUNLIst = new List<ShipUidNIdx>();

            for (int i = 0; i < scene_mainlobby.Instance.server_ships.Count; i++)
            {
                ShipUidNIdx tmp = new ShipUidNIdx();

                tmp.UID = scene_mainlobby.Instance.server_ships[i].uid;
                tmp.IDX = scene_mainlobby.Instance.server_ships[i].ship_idx;

                SUNLIst.Add(tmp);
            }

            CheckCanLocate(BuffIdx, ref _AEInfo, SUNLIst);
        }

        /// <summary>
        /// Display-side check for the row at list position _BuffArrayIdx; this is a position, not a
        /// row idx. Here "different ships" means different species as given by GetShipSpecies, not
        /// just different IDX. No slot-order check is made. It sets _AEInfo.canLocate and, on
        /// success, writes the chosen IDX/UID for each slot.
        /// </summary>
        private void CheckCanLocate(int _BuffArrayIdx, ref ArrangeEffectItemInfo _AEInfo, List<ShipUidNIdx> _ListShipUidNIdx)
        {
            // 함선 검색 조건 리스트 생성
            List<LocateCondition> listLocateCondition = new List<LocateCondition>();

            // A row always has exactly three conditions. The index i is stored as every matching
            // ShipPower's ArrayIndex, so the slot each condition came from survives the reordering
            // below.
            for (int i = 0; i < 3; i++)
            {
                LocateCondition locateCondition = new LocateCondition();

                // Reads match_type and match_value of condition i, so arrayMatchType needs three
                // entries.
                locateCondition.type = listArrangeEffect[_BuffArrayIdx].arrayMatchType[i].match_type;
                locateCondition.value = listArrangeEffect[_BuffArrayIdx].arrayMatchType[i].match_value;

                // 함선 검색 조건 컨디션의 배치 가능한 함선 수치 체크 및 파워순으로 정렬 시작
                locateCondition.CalculateCanLocateNum(i, _ListShipUidNIdx);

                listLocateCondition.Add(locateCondition);
            }

            // A condition with no matching ship rules out the row before the search. _AEInfo's
            // slot arrays are then left as they were.
            for (int i = 0; i < listLocateCondition.Count; i++)
            {
                if (listLocateCondition[i].canLocateNum == 0)
                {
                    _AEInfo.canLocate = false;
                    return;
                }
            }

            // Sorts by match count, fewest first: counts 3, 1, 2 become 1, 2, 3. LINQ OrderBy is
            // stable, so tied conditions keep their slot order.
            var asdf = from split in listLocateCondition orderby split.canLocateNum ascending select split;

            List<LocateCondition> sortingLocateCondition = new List<LocateCondition>();

            foreach (var item in asdf)
            {
                sortingLocateCondition.Add(item);
            }

            // Zero means nothing has been picked; a thirdIDX still at 0 after the search is read
            // as no valid triple.
            long firstIDX = 0;
            long firstUID = 0;

            long splitNumerOne_ShipIDX = 0;
            long splitNumerOne_ShipUID = 0;
            long splitNumerOne_ShipSpecies = 0;

            long secondIDX = 0;
            long secondUID = 0;
            long secondSpecies = 0;

            long thirdIDX = 0;
            long thirdUID = 0;

            // Every full match overwrites all six picks, so the result is the last valid triple in
            // loop order. Example: ships A, B, C of three different species, all conditions
            // "none", so each list is A, B, C. The last passing combination is i=C, j=B, k=A, so
            // the picks come out as C, B, A.
            for (int i = 0; i < sortingLocateCondition[0].listShipPower.Count; i++)
            {
                splitNumerOne_ShipIDX = sortingLocateCondition[0].listShipPower[i].IDX;
                splitNumerOne_ShipUID = sortingLocateCondition[0].listShipPower[i].UID;
                splitNumerOne_ShipSpecies = SQLMainLobbyQuery.GetShipSpecies(splitNumerOne_ShipIDX);

                for (int j = 0; j < sortingLocateCondition[1].listShipPower.Count; j++)
                {
                    long leftShipSpecies = SQLMainLobbyQuery.GetShipSpecies(sortingLocateCondition[1].listShipPower[j].IDX);

                    // A second-list ship of the same species as the first pick is skipped, so one
                    // species never fills two conditions.
                    if (splitNumerOne_ShipSpecies == leftShipSpecies)
                    {
                        continue;
                    }

                    // Stored before the innermost loop so the third ship can be checked against
                    // both earlier species.
                    secondSpecies = leftShipSpecies;

                    for (int k = 0; k < sortingLocateCondition[2].listShipPower.Count; k++)
                    {
                        long OffSpringSpecies = SQLMainLobbyQuery.GetShipSpecies(sortingLocateCondition[2].listShipPower[k].IDX);

                        // The third ship must differ in species from both earlier picks.
                        if (OffSpringSpecies == splitNumerOne_ShipSpecies
                            || OffSpringSpecies == secondSpecies)
                        {
                            continue;
                        }

                        firstIDX = splitNumerOne_ShipIDX;
                        firstUID = splitNumerOne_ShipUID;
                        secondIDX = sortingLocateCondition[1].listShipPower[j].IDX;
                        secondUID = sortingLocateCondition[1].listShipPower[j].UID;
                        thirdIDX = sortingLocateCondition[2].listShipPower[k].IDX;
                        thirdUID = sortingLocateCondition[2].listShipPower[k].UID;
                    }
                }
            }

            // thirdIDX is written only together with the other five picks, so 0 here means no
            // triple passed.
            if (thirdIDX == 0)
            {
                _AEInfo.canLocate = false;
                return;
            }
            else
            {
                _AEInfo.canLocate = true;
            }

            // Puts each pick back in its original slot. sortingLocateCondition[i] came from slot
            // listShipPower[0].ArrayIndex, so if the slot-2 condition sorted first,
            // firstIDX/firstUID land in arrayShipIDX[2]/arrayShipUID[2]. Entry 0 exists because
            // every count passed the zero check.
            for (int i = 0; i < sortingLocateCondition.Count; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (sortingLocateCondition[i].listShipPower[0].ArrayIndex == j)
                    {
                        switch (i)
                        {
                            case 0:
                                _AEInfo.arrayShipIDX[j] = firstIDX;
                                _AEInfo.arrayShipUID[j] = firstUID;
                                break;
                            case 1:
                                _AEInfo.arrayShipIDX[j] = secondIDX;
                                _AEInfo.arrayShipUID[j] = secondUID;
                                break;
                            case 2:
                                _AEInfo.arrayShipIDX[j] = thirdIDX;
                                _AEInfo.arrayShipUID[j] = thirdUID;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the first three Fleet vessels satisfy the row at list position
        /// _BuffArrayIdx. Unlike CheckCanLocate, ships only need different IDX, not different
        /// species. A flexible row passes once a triple exists. A fixed row also needs each chosen
        /// UID to sit in the fleet slot of its condition.
        /// </summary>
        private bool IsCanLocate(int _BuffArrayIdx, FleetManager _FleetManager)
        {
            // 함선 3척이 다 채워져있는지 부터 체크
            for (int i = 0; i < 3; i++)
            {
                // An empty slot (IDX or UID 0) means the fleet cannot form any row.
                if (_FleetManager.Fleet[i].IDX == 0 || _FleetManager.Fleet[i].UID == 0)
                {
                    return false;
                }
            }

            // 함선 검색 조건 리스트 생성
            List<LocateCondition> listLocateCondition = new List<LocateCondition>();

            for (int i = 0; i < 3; i++)
            {
                LocateCondition locateCondition = new LocateCondition();

                locateCondition.type = listArrangeEffect[_BuffArrayIdx].arrayMatchType[i].match_type;
                locateCondition.value = listArrangeEffect[_BuffArrayIdx].arrayMatchType[i].match_value;

                // 함선 검색 조건 컨디션의 배치 가능한 함선 수치 체크 및 파워순으로 정렬 시작
                locateCondition.CalculateCanLocateNum(i, _FleetManager);

                listLocateCondition.Add(locateCondition);
            }

            // A condition that no fleet ship meets ends the check.
            for (int i = 0; i < listLocateCondition.Count; i++)
            {
                if (listLocateCondition[i].canLocateNum == 0)
                {
                    return false;
                }
            }

            var asdf = from split in listLocateCondition orderby split.canLocateNum ascending select split;

            List<LocateCondition> sortingLocateCondition = new List<LocateCondition>();

            foreach (var item in asdf)
            {
                sortingLocateCondition.Add(item);
            }

            long firstIDX = 0;
            long firstUID = 0;

            long secondIDX = 0;
            long secondUID = 0;

            long thirdIDX = 0;
            long thirdUID = 0;

            // The last valid triple wins, as in CheckCanLocate. The pick locals keep the stored
            // six unchanged until a full triple is found.
            for (int i = 0; i < sortingLocateCondition[0].listShipPower.Count; i++)
            {
                long pickFirstIDX = sortingLocateCondition[0].listShipPower[i].IDX;
                long pickFirstUID = sortingLocateCondition[0].listShipPower[i].UID;

                for (int j = 0; j < sortingLocateCondition[1].listShipPower.Count; j++)
                {
                    // The same ship IDX cannot fill two conditions.
                    if (pickFirstIDX == sortingLocateCondition[1].listShipPower[j].IDX)
                    {
                        continue;
                    }

                    long pickSecondIDX = sortingLocateCondition[1].listShipPower[j].IDX;
                    long pickSecondUID = sortingLocateCondition[1].listShipPower[j].UID;

                    for (int k = 0; k < sortingLocateCondition[2].listShipPower.Count; k++)
                    {
                        if (sortingLocateCondition[2].listShipPower[k].IDX == pickFirstIDX
                            || sortingLocateCondition[2].listShipPower[k].IDX == pickSecondIDX)
                        {
                            continue;
                        }
                        firstIDX = pickFirstIDX;
                        firstUID = pickFirstUID;
                        secondIDX = pickSecondIDX;
                        secondUID = pickSecondUID;
                        thirdIDX = sortingLocateCondition[2].listShipPower[k].IDX;
                        thirdUID = sortingLocateCondition[2].listShipPower[k].UID;
                    }
                }
            }

            // No three distinct ships meet the three conditions.
            if (thirdIDX == 0)
            {
                return false;
            }

            // Flexible rows ignore which slot each ship is in.
            if (listArrangeEffect[_BuffArrayIdx].position_type.Equals("flexible"))
            {
                return true;
            }

            // 고정 배치일 경우
            List<ShipUidNIdx> listSUN = new List<ShipUidNIdx>();

            // Builds the fleet in slot order and skips null vessels, so IsRight compares against
            // the fleet's own order.
            for (int i = 0; i < _FleetManager.Fleet.Length; i++)
            {
                FleetManager.Vessel fVess = _FleetManager.Fleet[i];

                if (fVess == null)
                {
                    continue;
                }

                ShipUidNIdx tmpSun = new ShipUidNIdx();
                tmpSun.IDX = fVess.IDX;
                tmpSun.UID = fVess.UID;

                listSUN.Add(tmpSun);
            }

            // Puts the chosen UIDs back in their original condition slots. If the slot-1 condition
            // sorted first, firstUID goes to slotUID[1].
            long[] slotUID = new long[3];
            slotUID[(int)sortingLocateCondition[0].listShipPower[0].ArrayIndex] = firstUID;
            slotUID[(int)sortingLocateCondition[1].listShipPower[0].ArrayIndex] = secondUID;
            slotUID[(int)sortingLocateCondition[2].listShipPower[0].ArrayIndex] = thirdUID;

            // A fixed row needs the chosen UIDs in the fleet's exact order. When conditions 1 and
            // 2 have the same type and value, their ships may trade places, so slots 1 and 2 are
            // also tried swapped. Otherwise a mismatch fails the row.
            if (!IsRight(slotUID[0], slotUID[1], slotUID[2], listSUN))
            {
                if (listArrangeEffect[_BuffArrayIdx].arrayMatchType[1].match_type == listArrangeEffect[_BuffArrayIdx].arrayMatchType[2].match_type
                    && listArrangeEffect[_BuffArrayIdx].arrayMatchType[1].match_value == listArrangeEffect[_BuffArrayIdx].arrayMatchType[2].match_value)
                {
                    // Second try with slots 1 and 2 swapped against fleet positions 1 and 2.
                    if (!IsRight(slotUID[0], slotUID[2], slotUID[1], listSUN))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same rule as the FleetManager overload, but the list order stands for the slots. The
        /// empty check covers every entry, not just three, and IsRight reads list entries 0 to 2
        /// for fixed rows.
        /// </summary>
        private bool IsCanLocate(int _BuffArrayIdx, List<ShipUidNIdx> _ListShipUidNIdx)
        {
            // 함선 3척이 다 채워져있는지 부터 체크
            for (int i = 0; i < _ListShipUidNIdx.Count; i++)
            {
                if (_ListShipUidNIdx[i].IDX == 0 || _ListShipUidNIdx[i].UID == 0)
                {
                    return false;
                }
            }

            // 함선 검색 조건 리스트 생성
            List<LocateCondition> listLocateCondition = new List<LocateCondition>();

            for (int i = 0; i < 3; i++)
            {
                LocateCondition locateCondition = new LocateCondition();

                locateCondition.type = listArrangeEffect[_BuffArrayIdx].arrayMatchType[i].match_type;
                locateCondition.value = listArrangeEffect[_BuffArrayIdx].arrayMatchType[i].match_value;

                // 함선 검색 조건 컨디션의 배치 가능한 함선 수치 체크 및 파워순으로 정렬 시작
                locateCondition.CalculateCanLocateNum(i, _ListShipUidNIdx);

                listLocateCondition.Add(locateCondition);
            }

            for (int i = 0; i < listLocateCondition.Count; i++)
            {
                if (listLocateCondition[i].canLocateNum == 0)
                {
                    return false;
                }
            }

            var asdf = from split in listLocateCondition orderby split.canLocateNum ascending select split;

            List<LocateCondition> sortingLocateCondition = new List<LocateCondition>();

            foreach (var item in asdf)
            {
                sortingLocateCondition.Add(item);
            }

            long firstIDX = 0;
            long firstUID = 0;

            long secondIDX = 0;
            long secondUID = 0;

            long thirdIDX = 0;
            long thirdUID = 0;

            // firstIDX and secondIDX are written as the loops advance, while thirdIDX/thirdUID
            // change only on a full match, so a zero thirdIDX still means no triple.
            for (int i = 0; i < sortingLocateCondition[0].listShipPower.Count; i++)
            {
                firstIDX = sortingLocateCondition[0].listShipPower[i].IDX;
                firstUID = sortingLocateCondition[0].listShipPower[i].UID;

                for (int j = 0; j < sortingLocateCondition[1].listShipPower.Count; j++)
                {
                    if (firstIDX == sortingLocateCondition[1].listShipPower[j].IDX)
                    {
                        continue;
                    }

                    secondIDX = sortingLocateCondition[1].listShipPower[j].IDX;
                    secondUID = sortingLocateCondition[1].listShipPower[j].UID;

                    for (int k = 0; k < sortingLocateCondition[2].listShipPower.Count; k++)
                    {
                        if (sortingLocateCondition[2].listShipPower[k].IDX == firstIDX
                            || sortingLocateCondition[2].listShipPower[k].IDX == secondIDX)
                        {
                            continue;
                        }
                        thirdIDX = sortingLocateCondition[2].listShipPower[k].IDX;
                        thirdUID = sortingLocateCondition[2].listShipPower[k].UID;
                    }
                }
            }

            if (thirdIDX == 0)
            {
                return false;
            }

            if (listArrangeEffect[_BuffArrayIdx].position_type.Equals("flexible"))
            {
                return true;
            }

            // 고정 배치일 경우
            long[] slotUID = new long[3];
            // Restores the original condition order before the comparison with list positions 0 to
            // 2.
            slotUID[(int)sortingLocateCondition[0].listShipPower[0].ArrayIndex] = firstUID;
            slotUID[(int)sortingLocateCondition[1].listShipPower[0].ArrayIndex] = secondUID;
            slotUID[(int)sortingLocateCondition[2].listShipPower[0].ArrayIndex] = thirdUID;

            if (!IsRight(slotUID[0], slotUID[1], slotUID[2], _ListShipUidNIdx))
            {
                if (listArrangeEffect[_BuffArrayIdx].arrayMatchType[1].match_type == listArrangeEffect[_BuffArrayIdx].arrayMatchType[2].match_type
                    && listArrangeEffect[_BuffArrayIdx].arrayMatchType[1].match_value == listArrangeEffect[_BuffArrayIdx].arrayMatchType[2].match_value)
                {
                    if (!IsRight(slotUID[0], slotUID[2], slotUID[1], _ListShipUidNIdx))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only when the three UIDs equal the UIDs at list positions 0, 1 and 2, in that
        /// order. The list needs at least three entries.
        /// </summary>
        private bool IsRight(long FirstUID, long SecondUID, long ThirdUID, List<ShipUidNIdx> _ListShipUidNIdx)
        {
            if (FirstUID != _ListShipUidNIdx[0].UID
                || SecondUID != _ListShipUidNIdx[1].UID
                || ThirdUID != _ListShipUidNIdx[2].UID)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the idx of the first row, in listArrangeEffect order, that is unlocked for the
        /// account and that the fleet can form. It returns 0 if any of the three slots is empty or
        /// no row qualifies.
        /// </summary>
        public long GetArangeEffectIDX(FleetManager _FleetManager)
        {
            for (int i = 0; i < 3; i++)
            {
                if (_FleetManager.Fleet[i].IDX == 0 || _FleetManager.Fleet[i].UID == 0)
                {
                    return 0;
                }
            }

            for (int i = 0; i < listArrangeEffect.Count; i++)
            {
                // Only "user_level" and "stage_clear" are handled; rows with any other
                // unlock_condition are never returned.
                switch (listArrangeEffect[i].unlock_condition)
                {
                    case "user_level":
                        // The level unlock is inclusive: level 5 meets an unlock value of 5.
                        if (scene_mainlobby.Instance.server_account.level >= listArrangeEffect[i].unlock_condition_value)
                        {
                            if (IsCanLocate(i, _FleetManager))
                            {
                                return listArrangeEffect[i].idx;
                            }
                        }
                        break;
                    case "stage_clear":
                        // The stage unlock is strict: newly_opened_stage_idx 11 unlocks a value of
                        // 10, but 10 does not.
                        if (scene_mainlobby.Instance.server_account.newly_opened_stage_idx > listArrangeEffect[i].unlock_condition_value)
                        {
                            if (IsCanLocate(i, _FleetManager))
                            {
                                return listArrangeEffect[i].idx;
                            }
                        }
                        break;
                }
            }

            return 0;
        }

        /// <summary>
        /// List form of the FleetManager overload. An empty list passes the zero check, but every
        /// condition then finds 0 ships, so the result is 0.
        /// </summary>
        public long GetArangeEffectIDX(List<ShipUidNIdx> _ListShipUidNIdx)
        {
            for (int i = 0; i < _ListShipUidNIdx.Count; i++)
            {
                if (_ListShipUidNIdx[i].IDX == 0 || _ListShipUidNIdx[i].UID == 0)
                {
                    return 0;
                }
            }

            for (int i = 0; i < listArrangeEffect.Count; i++)
            {
                switch (listArrangeEffect[i].unlock_condition)
                {
                    case "user_level":
                        if (scene_mainlobby.Instance.server_account.level >= listArrangeEffect[i].unlock_condition_value)
                        {
                            if (IsCanLocate(i, _ListShipUidNIdx))
                            {
                                return listArrangeEffect[i].idx;
                            }
                        }
                        break;
                    case "stage_clear":
                        if (scene_mainlobby.Instance.server_account.newly_opened_stage_idx > listArrangeEffect[i].unlock_condition_value)
                        {
                            if (IsCanLocate(i, _ListShipUidNIdx))
                            {
                                return listArrangeEffect[i].idx;
                            }
                        }
                        break;
                }
            }

            return 0;
        }

        /// <summary>
        /// Adds one display entry per bonus row onto the list passed in and does not clear it
        /// first. Locked rows get lock text; unlocked rows get flavour and content. Each row's
        /// canLocate tells whether the ships passed can form it.
        /// </summary>
        public void GetArangeEffectList(ref List<ArrangeEffectItemInfo> _ListAEItemInifo, List<ShipUidNIdx> _ListShipUidNIdx, FormationModifyMode _FMMode, long _SelectedBuffIndex)
        {
            for (int i = 0; i < listArrangeEffect.Count; i++)
            {
                ArrangeEffectItemInfo AEII = new ArrangeEffectItemInfo();

                AEII.buffIndex = listArrangeEffect[i].idx;
                // Marks the row whose idx equals the selected buff index passed in.
                AEII.Selected = (_SelectedBuffIndex == AEII.buffIndex ? true : false);
                AEII.isLock = false;
                AEII.lockString = string.Empty;
                AEII.fmMode = _FMMode;
                // The lock tests are the complement of GetArangeEffectIDX: a level below the
                // value, or newly_opened_stage_idx at or below it, locks the row. Rows with any
                // other unlock_condition stay unlocked but get no flavor or content.
                switch (listArrangeEffect[i].unlock_condition)
                {
                    case "user_level":
                        if (scene_mainlobby.Instance.server_account.level < listArrangeEffect[i].unlock_condition_value)
                        {
                            AEII.isLock = true;

                            string LockText = listArrangeEffect[i].unlock_condition_text;
                            // The text is passed by ref and read back after the call, filled with
                            // the required level number.
                            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref LockText, listArrangeEffect[i].unlock_condition_value.ToString());
                            AEII.lockString = LockText;
                        }
                        else
                        {
                            AEII.flavor = listArrangeEffect[i].flavor_text;

                            string content = listArrangeEffect[i].content;
                            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref content, listArrangeEffect[i].buff_value.ToString());
                            AEII.content = content;
                        }
                        break;
                    case "stage_clear":
                        if (scene_mainlobby.Instance.server_account.newly_opened_stage_idx <= listArrangeEffect[i].unlock_condition_value)
                        {
                            AEII.isLock = true;

                            string LockText = listArrangeEffect[i].unlock_condition_text;
                            // The stage lock text is filled with a stage name looked up from the
                            // value, not with the number itself.
                            string StageName = SQLMainLobbyQuery.GetStageName(listArrangeEffect[i].unlock_condition_value);

                            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref LockText, StageName);
                            AEII.lockString = LockText;
                        }
                        else
                        {
                            AEII.flavor = listArrangeEffect[i].flavor_text;

                            string content = listArrangeEffect[i].content;
                            Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0, ref content, listArrangeEffect[i].buff_value.ToString());
                            AEII.content = content;
                        }
                        break;
                }
                AEII.name = listArrangeEffect[i].name;
                AEII.sprIconName = listArrangeEffect[i].icon;
                // Only position_type "flexible" counts as flexible; any other value is shown as
                // fixed.
                AEII.isFlexible = listArrangeEffect[i].position_type == "flexible" ? true : false;
                for (int j = 0; j < 3; j++)
                {
                    AEII.arrayTexMatch[j] = listArrangeEffect[i].arrayMatchType[j].match_icon;
                }
                // canLocate is computed for locked rows too, against the ships passed in, with
                // species-distinct picks and no slot-order check.
                CheckCanLocate(i, ref AEII, _ListShipUidNIdx);

                _ListAEItemInifo.Add(AEII);
            }
        }

        /// <summary>
        /// A ship's IDX and UID pair; a 0 in either marks an empty slot to the checks above.
        /// </summary>
        public class ShipUidNIdx
        {
            public long IDX;
            public long UID;
        }

        /// <summary>
        /// One of a row's three match conditions, with the ships that meet it. After either
        /// Calculate call, canLocateNum equals listShipPower.Count.
        /// </summary>
        public class LocateCondition
        {
            public string type;
            public long value;
            public long canLocateNum;
            public List<ShipPower> listShipPower = new List<ShipPower>();

            /// <summary>
            /// Rebuilds listShipPower from the first three Fleet vessels. "class" compares each
            /// ship's _class with the initial looked up from ship_class_info by value. "ship"
            /// compares the species of the ship with the species of value. "character" compares the
            /// ship IDX with value directly, and "none" accepts every ship. Any other type leaves
            /// zero matches and an empty list.
            /// </summary>
            public void CalculateCanLocateNum(int _ArrayIndex, FleetManager _FleetManager)
            {
                canLocateNum = 0;
                List<ShipPower> tmpListShipPower = new List<ShipPower>();

                switch (type)
                {
                    case "class":
                        string classInitial = SQLMainLobbyQuery.GetSQLData_One_ToString("select initial from ship_class_info where idx='" + value + "'");

                        for (int i = 0; i < 3; i++)
                        {
                            Lobby_Sql_ShipInfo ESI = scene_mainlobby.Instance.lobbyAblityManager.GetSQLShipInfo(_FleetManager.Fleet[i].IDX);

                            if (classInitial.Equals(ESI._class))
                            {
                                ShipPower tmpShipPower = new ShipPower();

                                tmpShipPower.ArrayIndex = _ArrayIndex;
                                tmpShipPower.Power = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(_FleetManager.Fleet[i].UID);
                                tmpShipPower.IDX = _FleetManager.Fleet[i].IDX;
                                tmpShipPower.UID = _FleetManager.Fleet[i].UID;

                                tmpListShipPower.Add(tmpShipPower);

                                canLocateNum++;
                            }
                        }

                        break;
                    case "ship":
                        for (int i = 0; i < 3; i++)
                        {
                            if (SQLMainLobbyQuery.GetShipSpecies(_FleetManager.Fleet[i].IDX) == SQLMainLobbyQuery.GetShipSpecies(value))
                            {
                                ShipPower tmpShipPower = new ShipPower();

                                tmpShipPower.ArrayIndex = _ArrayIndex;
                                tmpShipPower.Power = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(_FleetManager.Fleet[i].UID);
                                tmpShipPower.IDX = _FleetManager.Fleet[i].IDX;
                                tmpShipPower.UID = _FleetManager.Fleet[i].UID;

                                tmpListShipPower.Add(tmpShipPower);

                                canLocateNum++;
                            }
                        }

                        break;
                    case "character":
                        for (int i = 0; i < 3; i++)
                        {
                            if (_FleetManager.Fleet[i].IDX == value)
                            {
                                ShipPower tmpShipPower = new ShipPower();

                                tmpShipPower.ArrayIndex = _ArrayIndex;
                                tmpShipPower.Power = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(_FleetManager.Fleet[i].UID);
                                tmpShipPower.IDX = _FleetManager.Fleet[i].IDX;
                                tmpShipPower.UID = _FleetManager.Fleet[i].UID;

                                tmpListShipPower.Add(tmpShipPower);

                                canLocateNum++;
                            }
                        }
                        break;
                    case "none":
                        for (int i = 0; i < 3; i++)
                        {
                            ShipPower tmpShipPower = new ShipPower();

                            tmpShipPower.ArrayIndex = _ArrayIndex;
                            tmpShipPower.Power = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(_FleetManager.Fleet[i].UID);
                            tmpShipPower.IDX = _FleetManager.Fleet[i].IDX;
                            tmpShipPower.UID = _FleetManager.Fleet[i].UID;

                            tmpListShipPower.Add(tmpShipPower);

                            canLocateNum++;
                        }
                        break;
                }

                // Sorted ascending by Power, so entry 0 is the weakest match. Every entry carries
                // the same ArrayIndex, which is why callers read it from entry 0.
                listShipPower.Clear();
                var something = from split in tmpListShipPower orderby split.Power ascending select split;

                foreach (var item in something)
                {
                    listShipPower.Add(item);
                }
            }

            /// <summary>
            /// Same matching as the FleetManager overload, over every list entry instead of three
            /// fleet slots.
            /// </summary>
            public void CalculateCanLocateNum(int _ArrayIndex, List<ShipUidNIdx> _listShipUidNIdx)
            {
                canLocateNum = 0;
                List<ShipPower> tmpListShipPower = new List<ShipPower>();

                switch (type)
                {
                    case "class":
                        string classInitial = SQLMainLobbyQuery.GetSQLData_One_ToString("select initial from ship_class_info where idx='" + value + "'");

                        for (int i = 0; i < _listShipUidNIdx.Count; i++)
                        {
                            Lobby_Sql_ShipInfo ESI = scene_mainlobby.Instance.lobbyAblityManager.GetSQLShipInfo(_listShipUidNIdx[i].IDX);

                            if (classInitial.Equals(ESI._class))
                            {
                                ShipPower tmpShipPower = new ShipPower();

                                tmpShipPower.ArrayIndex = _ArrayIndex;
                                tmpShipPower.Power = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(_listShipUidNIdx[i].UID);
                                tmpShipPower.IDX = _listShipUidNIdx[i].IDX;
                                tmpShipPower.UID = _listShipUidNIdx[i].UID;

                                tmpListShipPower.Add(tmpShipPower);

                                canLocateNum++;
                            }
                        }

                        break;
                    case "ship":
                        for (int i = 0; i < _listShipUidNIdx.Count; i++)
                        {
                            if (SQLMainLobbyQuery.GetShipSpecies(_listShipUidNIdx[i].IDX) == SQLMainLobbyQuery.GetShipSpecies(value))
                            {
                                ShipPower tmpShipPower = new ShipPower();

                                tmpShipPower.ArrayIndex = _ArrayIndex;
                                tmpShipPower.Power = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(_listShipUidNIdx[i].UID);
                                tmpShipPower.IDX = _listShipUidNIdx[i].IDX;
                                tmpShipPower.UID = _listShipUidNIdx[i].UID;

                                tmpListShipPower.Add(tmpShipPower);

                                canLocateNum++;
                            }
                        }

                        break;
                    case "character":
                        for (int i = 0; i < _listShipUidNIdx.Count; i++)
                        {
                            if (_listShipUidNIdx[i].IDX == value)
                            {
                                ShipPower tmpShipPower = new ShipPower();

                                tmpShipPower.ArrayIndex = _ArrayIndex;
                                tmpShipPower.Power = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(_listShipUidNIdx[i].UID);
                                tmpShipPower.IDX = _listShipUidNIdx[i].IDX;
                                tmpShipPower.UID = _listShipUidNIdx[i].UID;

                                tmpListShipPower.Add(tmpShipPower);

                                canLocateNum++;
                            }
                        }
                        break;
                    case "none":
                        for (int i = 0; i < _listShipUidNIdx.Count; i++)
                        {
                            ShipPower tmpShipPower = new ShipPower();

                            tmpShipPower.ArrayIndex = _ArrayIndex;
                            tmpShipPower.Power = scene_mainlobby.Instance.lobbyAblityManager.GetShipPower(_listShipUidNIdx[i].UID);
                            tmpShipPower.IDX = _listShipUidNIdx[i].IDX;
                            tmpShipPower.UID = _listShipUidNIdx[i].UID;

                            tmpListShipPower.Add(tmpShipPower);

                            canLocateNum++;
                        }
                        break;
                }

                listShipPower.Clear();
                var something = from split in tmpListShipPower orderby split.Power ascending select split;

                foreach (var item in something)
                {
                    listShipPower.Add(item);
                }
            }

            /// <summary>
            /// A matching ship, its power, and the condition slot (ArrayIndex) it was matched for.
            /// </summary>
            public class ShipPower
            {
                public long ArrayIndex;
                public long Power;
                public long IDX;
                public long UID;
            }
        }
    }
}
