/*
 * Builds every challenge of a generated level, then resolves them while the game runs.
 * RecoveryAllChallengesAvailable fills dicoChallengeByFloor, a pool of candidate challenges per
 * floor: one per loot set, one gathering the floor's enemies, hidden squares, plants, breakable
 * objects and power-attack walls. GenerateChallenges then draws from that pool to attach rewards,
 * and ProcessSecretRoom turns the floors that GetIndexAvailableForSecretRoom returns into secret
 * rooms. A drawn challenge leaves the pool, so no challenge gets two rewards. During play,
 * OnUpdateChallenge removes each dropped object from its challenge, and OnCompletedChallenge
 * spawns the reward; a SecretDoor reward also links a door on the challenge floor to a door on its
 * secret-room floor.
 */
using PulseEngine;
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ChallengesGenerator {
    /// <summary>
    /// Invoked without a null check during generation, in OnCompletedChallenge and in the seller
    /// room code, and handed to every Challenge through InitChallenge, so it must be assigned
    /// before GenerateChallenges or GenerateSeller runs.
    /// </summary>
    public OnGameEvent OnGameEvent;
    private ChallengeDataContainer challengeDataContainer;
    private Level level;

    /// <summary>
    /// Candidate pool keyed by floor index (1 to endGeneratedFloor) and then by challenge type.
    /// GetRandChallenge and ProcessSecretRoom remove the entries they use, and
    /// TestIfChallengeContainerIsEmpty reads it to decide whether more draws are possible.
    /// </summary>
    public Dictionary<int, Dictionary<TypeChallenge, List<Challenge>>> dicoChallengeByFloor;
    /// <summary>
    /// Secret-room floor index mapped to the loot challenge that SetChallengeRoom builds inside
    /// that room. OnCompletedChallenge reads it when the door to that room appears.
    /// </summary>
    public Dictionary<int, Challenge> dicoChallengeInRoom;
    /// <summary>
    /// Secret-room floor index mapped to the challenge whose completion reveals the door to that
    /// room. GetIndexFromChallenge searches it by reference.
    /// </summary>
    public Dictionary<int, Challenge> dicoChallengebySecretRoom;
    /// <summary>
    /// Door GameObject per secret-room floor, so that GetRoomChallengeAvailable creates each room
    /// door only once.
    /// </summary>
    public Dictionary<int, GameObject> dicoGoDoorByIndexFloorSecretRoom;

    /// <summary>
    /// Challenges that have received a reward. ProcessSecretRoom filters it for SecretDoor rewards
    /// and Debug_UnlockChallenge walks it.
    /// </summary>
    private List<Challenge> allChallenges = new List<Challenge>();
    /// <summary>
    /// Used as the single allowed type in the fallback draw of InitChallengeProperties.
    /// </summary>
    private TypeChallenge RETRIEVE_TYPE_CHALLENGE;
    /// <summary>
    /// One shared challenge that OnCompletedChallenge attaches to every bonus object it spawns. Its
    /// nbrChallengeObject is set to the total number of bonus-object rewards.
    /// </summary>
    private Challenge bonusObjectChallenge;
    /// <summary>
    /// Holds the positions that need an access path, grouped by secret type. It is reset for each
    /// floor in RecoveryAllChallengesAvailable, filled by ProcessSecretSquare and
    /// ProcessSecretPowerAttack, and turned into accesses at the end of that floor's loop. Those
    /// two methods therefore rely on it being set when they are called.
    /// </summary>
    private Dictionary<TypeSecretSquare, List<IntPosition>> verifyToAcess;

    /// <summary>
    /// Creates an empty container object parented to the level and placed at the level's local
    /// origin.
    /// </summary>
    public ChallengesGenerator(ChallengeDataContainer challengeDataContainer, Level level) {
        this.challengeDataContainer = challengeDataContainer;
        this.level = level;
        this.challengeContainer = new GameObject("ChallengeContainer");
        this.challengeContainer.transform.parent = level.transform;
        this.challengeContainer.transform.localPosition = Vector3.zero;
    }

    #region Get / Set
    private GameObject challengeContainer { get; set; }
    #endregion

    #region Generation
    /// <summary>
    /// Number of hidden challenges: the secret-door bonus-object challenges plus the secret
    /// power-attack walls.
    /// </summary>
    public int GetNbrHiddenChallenge() {
        return (challengeDataContainer.nbrChallengeSecretDoorOB + challengeDataContainer.nbrSecretAttack);
    }

    /// <summary>
    /// The order of steps matters. The pool must exist before any draw, and the secret-door draw
    /// must happen before ProcessSecretRoom, which reads allChallenges. The later reward passes
    /// then draw from whatever is left in the pool.
    /// </summary>
    public void GenerateChallenges() {
        allChallenges = new List<Challenge>();
        // Called before the mysteryObjectInLevel check, so the data is generated even when no
        // mystery object is placed. Each entry maps an index to a floor index, and the argument is
        // one past the last generated floor.
        var mysteryObjectData = challengeDataContainer.GenerateMysteryObjectChallengeData(level.endGeneratedFloor + 1);
        if (challengeDataContainer.mysteryObjectInLevel) {
            // A single challenge with floor -1 is shared by all mystery objects, so picking any of
            // them reports to the same challenge.
            var mysteryObjectChallenge = new Challenge(TypeChallenge.Mystery_Object, TypeReward.None, -1, null, null);
            foreach (int key in mysteryObjectData.Keys) {
                // The floor's locked loot places are restored first so that GenerateMysteryObject
                // can choose among them.
                level.floorDictionnary[mysteryObjectData[key]].Loots.RestorePlaceLootLocked();
                GenerateMysteryObject(mysteryObjectChallenge, level.floorDictionnary[mysteryObjectData[key]], null, key);
            }
        }

        // Resets and rebuilds dicoChallengeByFloor. Every later draw indexes into it, so it must
        // run before them.
        RecoveryAllChallengesAvailable();

        // Lists floors 1 to endGeneratedFloor, and nbrFloor is their count. For example,
        // endGeneratedFloor 5 gives [1,2,3,4,5] and nbrFloor 5.
        var listFreeFloor = new List<int>();
        int nbrFloor = 0;
        for (int i = 1; i <= level.endGeneratedFloor; i++) {
            listFreeFloor.Add(i);
            nbrFloor++;
        }

        // When forced, only floors 1 and 2 can host the secret-door draws. Each draw consumes a
        // floor, so at most two such challenges are placed; nbrFloor keeps the full count for the
        // later repartitions.
        if (challengeDataContainer.forceFirstsFloorSecretDoorOB) {
            listFreeFloor.Clear();
            listFreeFloor.Add(1);
            listFreeFloor.Add(2);
        }

        bonusObjectChallenge = new Challenge(TypeChallenge.Bonus_Object, TypeReward.None, -1, null, null);
        bonusObjectChallenge.nbrChallengeObject = challengeDataContainer.nbrChallengeSecretDoorOB + challengeDataContainer.nbrChallengeSecretSquareOB + challengeDataContainer.nbrChallengeEnemyOB + challengeDataContainer.nbrChallengeLootOB;
        // Secret-door rewards go on kill, loot-set or treasure-hunt challenges. Each draw removes
        // one floor from listFreeFloor, so each floor holds at most one of these rewards.
        allChallenges.AddRange(InitChallengeProperties(ref listFreeFloor, challengeDataContainer.nbrChallengeSecretDoorOB, TypeReward.SecretDoor, TypePowerUp.NONE, TypeChallenge.Permis_de_tuer, TypeChallenge.Cupidité, TypeChallenge.Chasseur_de_tresor));

        // Runs after the secret-door draw because it collects every SecretDoor challenge from
        // allChallenges. Besides this draw, those include the power-attack walls that
        // ProcessSecretPowerAttack already initialised.
        ProcessSecretRoom();
        // These three passes share the floors still left in listFreeFloor. Once the list is empty,
        // the remaining iterations place nothing and InitChallengeProperties logs the shortfall.
        allChallenges.AddRange(InitChallengeProperties(ref listFreeFloor, challengeDataContainer.nbrChallengeSecretSquareOB, TypeReward.LootBonusObject, TypePowerUp.NONE, TypeChallenge.Chasseur_de_tresor));
        allChallenges.AddRange(InitChallengeProperties(ref listFreeFloor, challengeDataContainer.nbrChallengeEnemyOB, TypeReward.LootBonusObject, TypePowerUp.NONE, TypeChallenge.Permis_de_tuer));
        // Passes default(TypeChallenge) as the only allowed type rather than an empty list.
        allChallenges.AddRange(InitChallengeProperties(ref listFreeFloor, challengeDataContainer.nbrChallengeLootOB, TypeReward.LootBonusObject, TypePowerUp.NONE, default(TypeChallenge)));

        // RepartitionChallengeProperties clears listFreeFloor and refills it with one chosen floor
        // per reward, so these passes do not depend on the floors left above. Power attacks use
        // exponent 1, power-ups 2, and energy and money 1.5.
        RepartitionChallengeProperties(ref listFreeFloor, challengeDataContainer.nbrPowerAttackAvailable, TypeReward.LootPowerAttack, nbrFloor, 1, TypePowerUp.NONE, TypeChallenge.Cupidité, TypeChallenge.Chasseur_de_tresor);
        RepartitionPowerUpChallengeInChallenge(ref listFreeFloor, nbrFloor);
        RepartitionChallengeProperties(ref listFreeFloor, challengeDataContainer.nbrHeart, TypeReward.LootEnergy, nbrFloor, 1.5f, TypePowerUp.NONE, TypeChallenge.Permis_de_tuer, TypeChallenge.Cupidité, TypeChallenge.Chasseur_de_tresor);
        RepartitionChallengeProperties(ref listFreeFloor, challengeDataContainer.nbrPiece, TypeReward.LootMoney, nbrFloor, 1.5f, TypePowerUp.NONE, TypeChallenge.Permis_de_tuer, TypeChallenge.Cupidité, TypeChallenge.Chasseur_de_tresor);

        // Treasure-hunt challenges that never received a reward are still initialised, with reward
        // None, so their hidden objects work. Drawn ones were removed from the pool and are not
        // initialised twice.
        foreach (var floor in dicoChallengeByFloor.Keys) {
            if (dicoChallengeByFloor[floor].ContainsKey(TypeChallenge.Chasseur_de_tresor)) {
                foreach (var challenge in (dicoChallengeByFloor[floor][TypeChallenge.Chasseur_de_tresor])) {
                    InitChallenge(challenge, TypeReward.None, floor);
                }
            }
        }
    }

    /// <summary>
    /// Creates the seller room only when the level asks for one.
    /// </summary>
    public void GenerateSeller() {
        if (this.challengeDataContainer.sellerInLevel) {
            CreateSellerRoom(challengeDataContainer.indexFloorSeller);
        }
    }

    public ChallengeDataContainer GetChallengeData() {
        return this.challengeDataContainer;
    }
    #endregion

    #region Seller Room
    /// <summary>
    /// An index of -1 selects half of level.startChallenge using integer division. For example,
    /// startChallenge 7 gives floor 3. The room itself is built on floorDictionnary[index].
    /// </summary>
    public void CreateSellerRoom(int index) {
        if (index == -1) {
            index = level.startChallenge / 2;
        }

        // Entrances go on floor 1, on the seller floor when it lies strictly between 1 and
        // endGeneratedFloor (so floor 1 is not doubled), and on floor endGeneratedFloor + 1.
        GenerateSellerEntrance(1);
        if (index > 1 && index <= level.endGeneratedFloor) {
            GenerateSellerEntrance(index);
        }
        GenerateSellerEntrance(level.endGeneratedFloor + 1); ;
        var go = challengeDataContainer.GetChallengeObject(ChallengeObject.SellerRoom);
        var floor = level.floorDictionnary[index];
        // The room is placed at local x -30 on the seller floor and then reparented to the level.
        var goCreated = GenerateChallengeGO(go, floor, -30f, 0, true);
        goCreated.transform.SetParent(level.transform);
        // The false flag marks the room side, while GenerateSellerEntrance sends true plus the
        // floor index for each entrance.
        OnGameEvent.Invoke(GameEvent.AddInteractElement, InteractElement.SellerDoor, false, goCreated);
    }

    private void GenerateSellerEntrance(int index) {
        var floor = level.floorDictionnary[index];
        var intPos = floor.Plaforms.GetRamdomEmptyPlaceInLine(0);
        if (intPos != string.Empty) {
            var entrancePos = IntPosition.GetIntPositionFromKey(intPos);
            var go = challengeDataContainer.GetChallengeObject(ChallengeObject.SellerDoor);
            var goCreated = GenerateChallengeGO(go, floor, entrancePos.xPosition, entrancePos.yPosition, true, true);
            // GenerateChallengeGO parents the door to the loot container. It is moved to the
            // outline container here.
            goCreated.transform.SetParent(floor.outlineContainer.transform);
            OnGameEvent.Invoke(GameEvent.AddInteractElement, InteractElement.SellerDoor, true, goCreated, index);
        } else {
            Debug.LogError("Impossible de trouver une place, index : " + index);
        }
    }
    #endregion Seller Room

    #region Secret Room
    /// <summary>
    /// Walks the SecretDoor challenges in allChallenges and gives each the next floor from
    /// GetIndexAvailableForSecretRoom. Power-attack walls get a secret attack room; other
    /// challenges get a loot challenge room. It stops with an error when the floors run out.
    /// </summary>
    private void ProcessSecretRoom() {
        dicoChallengeInRoom = new Dictionary<int, Challenge>();
        dicoChallengebySecretRoom = new Dictionary<int, Challenge>();
        dicoGoDoorByIndexFloorSecretRoom = new Dictionary<int, GameObject>();
        var listFreeFloor = level.GetIndexAvailableForSecretRoom();
        var secretChallenge = allChallenges.FindAll((x) => x.GetChallengeReward() == TypeReward.SecretDoor);

        bool thereIsSecretSlotEnergy = false;
        // lastIndex points at the last power-attack challenge only when a secret energy slot is
        // wanted. Otherwise it stays -1 and never equals count, so no room receives the slot.
        var secretAttackRoom = secretChallenge.FindAll((x) => x.GetChallengeType() == TypeChallenge.Secret_Power_Attack);
        int lastIndex = -1;
        int count = 0;
        if (challengeDataContainer.thereIsSercretSlot && secretAttackRoom != null && secretAttackRoom.Count > 0) {
            lastIndex = secretAttackRoom.Count - 1;
        }

        // These counts are only checked and logged; processing continues whatever they show.
        if (challengeDataContainer.nbrSecretAttack != secretAttackRoom.Count) {
            Debug.LogError("Pas le bon nombre de salle secret attack !  challengeDataContainer.nbrSecretAttack : " + challengeDataContainer.nbrSecretAttack + " , secretAttackRoom.Count : " + secretAttackRoom.Count);
        }

        if (secretChallenge.Count != challengeDataContainer.nbrSecretAttack + 2) {
            Debug.LogError("Pas le bon nombre de salle !  challengeDataContainer.nbrSecretAttack + 2 : " + challengeDataContainer.nbrSecretAttack + " , secretChallenge.Count : " + secretChallenge.Count);
        }
        int indexPU = 0;
        foreach (var challenge in secretChallenge) {
            if (listFreeFloor.Count > 0) {
                if (challenge.GetChallengeType() == TypeChallenge.Secret_Power_Attack) {
                    if (count == lastIndex) {
                        thereIsSecretSlotEnergy = true;
                    }
                    // The flag is true only for the room matching lastIndex, and it is reset after
                    // each call. indexPU carries the position in the power-up list from one room
                    // to the next.
                    SetSecretPowerAttackRoom(listFreeFloor[0], ref thereIsSecretSlotEnergy, ref indexPU);
                    thereIsSecretSlotEnergy = false;
                    count++;
                } else {
                    SetChallengeRoom(listFreeFloor[0]);
                }
                // Recorded by room floor so that OnCompletedChallenge can later find which room
                // this challenge opens.
                dicoChallengebySecretRoom.Add(listFreeFloor[0], challenge);
                listFreeFloor.RemoveAt(0);
                // Power-attack walls were put in the pool during RecoveryAllChallengesAvailable,
                // so this removal keeps them out of later draws. Challenges drawn by
                // GetRandChallenge are no longer in the pool, and List.Remove does nothing for
                // them.
                dicoChallengeByFloor[challenge.indexLevel][challenge.GetChallengeType()].Remove(challenge);
            } else {
                Debug.LogError("Pas assez de floor se secret room ! challenge type : " + challenge.GetChallengeType() + " : " + challenge.GetRewardPowerUpType());
                break;
            }
        }
    }

    /// <summary>
    /// Lays loot in rows y = 1, 3 and 5: a centre piece, then pairs at ±j up to secretNbr per side.
    /// In pyramid mode each row loses one per side. For example, side 2 and total 9 give row 1: 5
    /// pieces, row 3: 3, row 5: 1. The top slot at y 7 then holds either the energy slot or the
    /// next power-up.
    /// </summary>
    private void SetSecretPowerAttackRoom(int indexfloor, ref bool thereIsSecretSlotEnergy, ref int indexPowerUp) {
        Floor floor = level.floorDictionnary[indexfloor];
        floor.Plaforms.GenerateSecretAttackRoomPlatforms(challengeDataContainer.nbrLootInSideLine, challengeDataContainer.generateInPyramide);

        //Generate Special Loot
        var go = challengeDataContainer.GetRewardObject(challengeDataContainer.typeLootInSecretAttackRoom);
        // Midpoint of the floor's x range. For example, startX 0 and endX 20 give 10.
        var centerX = (floor.endX - floor.startX) / 2 + floor.startX;
        var remains = challengeDataContainer.nbrLootInSecretAttackRoom;
        var secretNbr = challengeDataContainer.nbrLootInSideLine;
        for (int i = 1; i < 6; i += 2) {
            if (remains <= 0) {
                break;
            }
            GenerateChallengeGO(go, floor, centerX, i, true, false);
            remains--;
            for (int j = 1; j <= secretNbr; j++) {
                if (remains <= 0) {
                    break;
                }

                if (remains > 0) {
                    GenerateChallengeGO(go, floor, centerX - j, i, true, false);
                    remains--;
                }
                if (remains > 0) {
                    GenerateChallengeGO(go, floor, centerX + j, i, true, false);
                    remains--;
                }
            }
            if (challengeDataContainer.generateInPyramide) {
                secretNbr--;
            }
        }
        // Only the room flagged by ProcessSecretRoom gets the energy slot, and that room does not
        // advance the power-up index.
        if (thereIsSecretSlotEnergy) {
            go = challengeDataContainer.GetRewardObject(TypeReward.LootSlotEnergy);
            var goSlot = GenerateChallengeGO(go, floor, centerX, 7, true, false);
            thereIsSecretSlotEnergy = false;
        } else if (challengeDataContainer.typesPowerUpSecretAttackRoom != null && challengeDataContainer.typesPowerUpSecretAttackRoom.Count > 0) {
            // Wraps around the configured list. With two entries, successive rooms get entries 0,
            // 1, 0, and so on.
            if (indexPowerUp >= challengeDataContainer.typesPowerUpSecretAttackRoom.Count) {
                indexPowerUp = 0;
            }
            var typePU = challengeDataContainer.typesPowerUpSecretAttackRoom[indexPowerUp];
            // A NONE entry places nothing and leaves the index unchanged, so the next room reads
            // the same entry.
            if (typePU != TypePowerUp.NONE) {
                var goPU = challengeDataContainer.GetRewardObject(TypeReward.LootPowerUp);
                var goPowerUp = GenerateChallengeGO(goPU, floor, centerX, 7, true, false);
                PowerUpData data = new PowerUpData(typePU,1);
                PlayerPowerUp.InitPowerUpGo(goPowerUp, data, false);
                OnGameEvent.Invoke(GameEvent.AddInteractElement, InteractElement.LootPowerUp, false, goPowerUp);
                indexPowerUp += 1;
            } else {
                Debug.LogError("Type is NONE in typesPowerUpSecretAttackRoom !");
            }
        }
    }

    /// <summary>
    /// Fills a secret room with loot generated from a random rule and gathers every loot piece of
    /// the floor into one Cupidité challenge rewarded with a bonus object. The challenge is marked
    /// ChallengeRoom and stored under the room's floor for OnCompletedChallenge.
    /// </summary>
    private void SetChallengeRoom(int indexfloor) {
        Floor floor = level.floorDictionnary[indexfloor];
        Challenge auto = new Challenge(TypeChallenge.Cupidité, TypeReward.LootBonusObject, indexfloor, null, null);

        var autoRule = challengeDataContainer.GetRandomRuleByPriority();
        if (autoRule==null) {
            // The error is only logged, and loot generation is still called with the null rule.
            Debug.LogError("[CHALLENGE] Secret Room Asked but not rule loot available");
        }
        floor.Loots.GenerateChallengeLoot(autoRule, challengeDataContainer.nbrLootInSecretDoor, challengeDataContainer.nbrPowerUpForAccessibility);

        var dicoSetsLoot = floor.Loots.GetSetsLoot();
        foreach (var keySetsLoot in dicoSetsLoot.Keys) {
            SetLoots setLoot = dicoSetsLoot[keySetsLoot];
            foreach (var keyloot in setLoot.dicoLoot.Keys) {
                auto.AddObject(setLoot.dicoLoot[keyloot]);
            }
        }
        InitChallenge(auto,TypeReward.LootBonusObject, indexfloor);
        auto.place = ChallengePlace.ChallengeRoom;
        dicoChallengeInRoom.Add(indexfloor, auto);
    }
    #endregion Secret Room


    #region Property Generation
    /// <summary>
    /// Builds the candidate pool per floor: one Cupidité challenge per loot set (reward
    /// LootPieceOfLife), one kill challenge holding all enemies, treasure-hunt challenges for
    /// hidden squares, plants and breakables, and power-attack walls. The per-floor counts of each
    /// secret type are computed up front.
    /// </summary>
    private void RecoveryAllChallengesAvailable() {
        dicoChallengeByFloor = new Dictionary<int, Dictionary<TypeChallenge, List<Challenge>>>();

        List<Challenge> challenges;
        Dictionary<TypeChallenge, List<Challenge>> challengesByType;
        Dictionary<int, Dictionary<TypeSecretSquare, int>> dicoSecretByFloor = new Dictionary<int, Dictionary<TypeSecretSquare, int>>();
        // Later lookups of dicoSecretByFloor[i][type] happen only for types with a positive count.
        // They assume the repartition gave every floor an entry for each such type.
        ProcessRepartitionTypeSecretSquare(ref dicoSecretByFloor, challengeDataContainer.nbrSecretSquare, TypeSecretSquare.SecretSquare);
        ProcessRepartitionTypeSecretSquare(ref dicoSecretByFloor, challengeDataContainer.nbrSecretPlant, TypeSecretSquare.SecretPlant);
        ProcessRepartitionTypeSecretSquare(ref dicoSecretByFloor, challengeDataContainer.nbrSecretAttack, TypeSecretSquare.SecretAttack);
        ProcessRepartitionTypeSecretSquare(ref dicoSecretByFloor, challengeDataContainer.nbrBreakableObject, TypeSecretSquare.BreakableObject);

        for (int i = 1; i <= level.endGeneratedFloor; i++) {
            Floor floor = level.floorDictionnary[i];
            challengesByType = new Dictionary<TypeChallenge, List<Challenge>>();
            
            //Build Loot Piece Of Life Challenge
            challenges = new List<Challenge>();
            // Reset for each floor, because the accesses are created at the end of this floor's
            // iteration.
            verifyToAcess = new Dictionary<TypeSecretSquare, List<IntPosition>>();
            var dicoSetsLoot = floor.Loots.GetSetsLoot();
            if (dicoSetsLoot != null) {
                foreach (string keySetsLoot in dicoSetsLoot.Keys) {
                    Challenge challenge = new Challenge(TypeChallenge.Cupidité, TypeReward.LootPieceOfLife, i);
                    SetLoots setLoot = dicoSetsLoot[keySetsLoot];
                    foreach (string keyLoot in setLoot.dicoLoot.Keys) {
                        challenge.AddObject(setLoot.dicoLoot[keyLoot]);
                    }
                    challenges.Add(challenge);
                }
                // The Cupidité key exists only when the floor has loot sets, while the kill key is
                // always added, possibly with an empty list. GetRandChallenge checks both the key
                // and the count.
                challengesByType.Add(TypeChallenge.Cupidité, challenges);
            }

            //Build Kill Challenge
            challenges = new List<Challenge>();
            var dicoGoEnnemies = floor.Enemies.enemiesDicoByName;
            if (dicoGoEnnemies != null) {
                // A single kill challenge covers the whole floor, with each enemy added as one of
                // its objects.
                Challenge challenge = new Challenge(TypeChallenge.Permis_de_tuer, TypeReward.KillEnemy, i);
                foreach (string keyEnnemies in dicoGoEnnemies.Keys) {
                    challenge.AddObject(dicoGoEnnemies[keyEnnemies]);
                }
                challenges.Add(challenge);
            }
            challengesByType.Add(TypeChallenge.Permis_de_tuer, challenges);

            //Build Trouve Cache Challenge
            challenges = new List<Challenge>();
            // The same list of squares is passed by ref to both calls. Squares taken by hidden
            // objects are removed before plants choose, so the two never share a square.
            if (challengeDataContainer.nbrSecretSquare > 0 || challengeDataContainer.nbrSecretPlant > 0) {
                List<SquareType> availableSecretSquares = floor.Plaforms.GetSecretSquarePlace();
                if (availableSecretSquares.Count > 0) {
                    if (challengeDataContainer.nbrSecretSquare > 0) {
                        ProcessSecretSquare(ref challenges, ref availableSecretSquares, ChallengeObject.HiddenObject, dicoSecretByFloor[i][TypeSecretSquare.SecretSquare], challengeDataContainer.percentSecretSquareEmpty, -0.5f, i, floor.lootContainer,true);
                    }
                    if (challengeDataContainer.nbrSecretPlant > 0) {
                        ProcessSecretSquare(ref challenges, ref availableSecretSquares, ChallengeObject.SecretPlant, dicoSecretByFloor[i][TypeSecretSquare.SecretPlant], challengeDataContainer.percentSecretPlantEmpty, -0.5f, i, floor.lootContainer,true);
                    }
                } else {
                    Debug.LogWarning("Pas de place pour les secret square ! " + challengeDataContainer.nbrSecretSquare + " nbrSecretPlant : " + challengeDataContainer.nbrSecretPlant);
                }
            }

            if (challengeDataContainer.nbrBreakableObject>0) {
                // Breakable objects use squares with a free top side, sit 0.5 above them, and need
                // no access check.
                List<SquareType> availableBreakablePlaces = floor.Plaforms.GetSecretSquarePlaceByDir(Direction.Top);
                if (availableBreakablePlaces.Count>0) {
                    ProcessSecretSquare(ref challenges, ref availableBreakablePlaces, ChallengeObject.BreakableObject, dicoSecretByFloor[i][TypeSecretSquare.BreakableObject], challengeDataContainer.percentnbrBreakableObjectEmpty, 0.5f, i, floor.lootContainer);
                }
            }
            

            // Walls are placed only when power attacks exist. Without them an error is logged and
            // the floor has no Secret_Power_Attack entry.
            if (challengeDataContainer.nbrSecretAttack > 0) {
                if (challengeDataContainer.nbrPowerAttack > 0) {
                    var wallChallenge = ProcessSecretPowerAttack(floor, dicoSecretByFloor[i][TypeSecretSquare.SecretAttack]);
                    challengesByType.Add(TypeChallenge.Secret_Power_Attack, wallChallenge);
                } else {
                    Debug.LogError("Secret Attack asked but No Power Attack available !");
                }
            }

            //Add To Dico
            challengesByType.Add(TypeChallenge.Chasseur_de_tresor, challenges);
            dicoChallengeByFloor.Add(i, challengesByType);
            // Accesses are created only after every secret on this floor has been placed.
            foreach (var type in verifyToAcess.Keys) {
                foreach (IntPosition item in verifyToAcess[type]) {
                    floor.Plaforms.CreateAccess(item, type);
                }
            }
        }
    }
    
    /// <summary>
    /// Spreads nbrSecretType across the generated floors. The last argument is the integer share
    /// per floor; for example, 7 over 3 floors gives 2. Each type is processed once, so the inner
    /// Add never meets an existing key.
    /// </summary>
    private void ProcessRepartitionTypeSecretSquare(ref Dictionary<int, Dictionary<TypeSecretSquare, int>> dicoSecretByFloor, int nbrSecretType, TypeSecretSquare typeSecretSquare) {
        if (nbrSecretType > 0) {
            var repartPowerAttack = RandomToolUtil.GenerateRepartitionPWInt(nbrSecretType, level.endGeneratedFloor, 1, nbrSecretType / level.endGeneratedFloor);
            foreach (int floor in repartPowerAttack.Keys) {
                if (!dicoSecretByFloor.ContainsKey(floor)) {
                    dicoSecretByFloor.Add(floor, new Dictionary<TypeSecretSquare, int>());
                }
                dicoSecretByFloor[floor].Add(typeSecretSquare, repartPowerAttack[floor]);
            }
        }
    }

    /// <summary>
    /// Creates up to nbrSecretElement treasure-hunt challenges, each on a random square that is
    /// then removed from listSquare, so it stops early when squares run out. Each challenge stores
    /// only transform data for later instantiation, not an object.
    /// </summary>
    private void ProcessSecretSquare(ref List<Challenge> listChallenge, ref List<SquareType> listSquare, ChallengeObject challengeObj, int nbrSecretElement, float percentEmpty, float toAddY , int indexLevel = -1, GameObject parent = null, bool haveToBeVerify = false) {
        var go = challengeDataContainer.GetChallengeObject(challengeObj);
        // Adds percentEmpty percent more elements, truncated. For example, 4 with 50 gives 6, and
        // 4 with 30 gives 4 + (int)1.2 = 5.
        nbrSecretElement += (int)(nbrSecretElement * (percentEmpty / 100));
        Debug.Log(challengeObj + " Challenge Created : " + nbrSecretElement);
        for (; listSquare.Count > 0 && nbrSecretElement > 0;) {
            Challenge challenge = new Challenge(TypeChallenge.Chasseur_de_tresor, TypeReward.None, indexLevel, parent, go);
            listChallenge.Add(challenge);
            int index = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listSquare.Count);
            SquareType squareType = listSquare[index];
            if (haveToBeVerify) {
                // Any object other than SecretPlant is recorded under SecretSquare.
                TypeSecretSquare type = (challengeObj == ChallengeObject.SecretPlant) ? TypeSecretSquare.SecretPlant : TypeSecretSquare.SecretSquare;
                if (!verifyToAcess.ContainsKey(type)) {
                    verifyToAcess.Add(type, new List<IntPosition>());
                }
                // The position recorded for access is the cell one step below the chosen square.
                verifyToAcess[type].Add(squareType.position.GetCopyFromDirection(Direction.Bottom, 1, 1));
            }
            // Uses the square's world position shifted vertically by toAddY.
            var position = squareType.originSquare.transform.position;
            position.y += toAddY;
            challenge.AddObjectToInstantiate(new TransformProperties(position));
            listSquare.RemoveAt(index);
            nbrSecretElement--;
        }
    }

    /// <summary>
    /// Places up to nbrSecretAttack wall challenges on left or right wall squares, choosing the
    /// side at random when both are available. Each wall is immediately given a SecretDoor reward
    /// and added to allChallenges, which is how ProcessSecretRoom later finds it.
    /// </summary>
    private List<Challenge> ProcessSecretPowerAttack(Floor floor, int nbrSecretAttack) {
        List<Challenge> listWallChallenges = new List<Challenge>();
        Dictionary<Direction, List<SquareType>> availableWallSquare = floor.Plaforms.GetPowerAttackPlace();
        int savenbr = nbrSecretAttack;
        if (availableWallSquare.Count > 0) {
            var go = challengeDataContainer.GetChallengeObject(ChallengeObject.SecretAttack);

            if (availableWallSquare.Count < nbrSecretAttack) {
                Debug.LogError("Pas assez de square Solide Disponible !");
            }

            while (availableWallSquare.Count > 0 && nbrSecretAttack > 0) {
                // Only the Left and Right entries are used. When neither is left, the loop stops
                // even if other directions remain.
                if (availableWallSquare.ContainsKey(Direction.Right) || availableWallSquare.ContainsKey(Direction.Left)) {

                    Direction currentDir = Direction.Left;
                    if (availableWallSquare.ContainsKey(Direction.Right) && availableWallSquare.ContainsKey(Direction.Left)) {
                        currentDir = RandomToolUtil.GenRandBool() ? Direction.Left : Direction.Right;
                    } else if (availableWallSquare.ContainsKey(Direction.Right)) {
                        currentDir = Direction.Right;
                    }

                    List<SquareType> squareList = availableWallSquare[currentDir];
                    Challenge challenge = new Challenge(TypeChallenge.Secret_Power_Attack, TypeReward.None, floor.indexFloor, floor.lootContainer, go);
                    listWallChallenges.Add(challenge);
                    int index = RandomToolUtil.GenBetweenTwoValueIntExclude(0, squareList.Count);
                    SquareType squareType = squareList[index];
                    Vector3 position = squareType.originSquare.transform.position;
                    // Moves the object half a cell toward the wall side and rotates it 270 degrees
                    // for left or 90 for right.
                    position.x += currentDir == Direction.Left ? -0.5f : 0.5f;
                    if (!verifyToAcess.ContainsKey(TypeSecretSquare.SecretAttack)) {
                        verifyToAcess.Add(TypeSecretSquare.SecretAttack, new List<IntPosition>());
                    }
                    // The cell recorded for access is the one next to the square in the wall's
                    // direction.
                    verifyToAcess[TypeSecretSquare.SecretAttack].Add(squareType.position.GetCopyFromDirection(currentDir, 1, 1));
                    TransformProperties trsProperty = new TransformProperties(position);
                    trsProperty.SetRot(currentDir == Direction.Left ? new Vector3(0, 0, 270) : new Vector3(0, 0, 90));
                    challenge.AddObjectToInstantiate(trsProperty);
                    squareList.RemoveAt(index);
                    availableWallSquare[currentDir] = squareList;
                    // A side with no squares left is removed, so the Count test and ContainsKey
                    // checks reflect only the sides still usable.
                    if (squareList.Count == 0) {
                        availableWallSquare.Remove(currentDir);
                    }
                    InitChallenge(challenge, TypeReward.SecretDoor, floor.indexFloor);
                    allChallenges.Add(challenge);
                    nbrSecretAttack--;

                } else {
                    break;
                }
            }
        }

        // Logs when fewer walls were placed than requested.
        if (listWallChallenges.Count != savenbr) {
            Debug.LogError("Error listChallenge.Count : " + listWallChallenges.Count + " saveNbr : " + savenbr);
        }

        return listWallChallenges;
    }

    /// <summary>
    /// Spreads `properties` rewards over floors. A weighted distribution of 100 over nbrFloor
    /// floors is built with the given exponent. Each reward draws a floor by a random percent,
    /// takes one challenge there, then ReReparitionInDico reshapes the weights for that floor.
    /// count counts draws attempted, not challenges found.
    /// </summary>
    private void RepartitionChallengeProperties(ref List<int> listFreeFloor, int properties, TypeReward typeReward, int nbrFloor, float powerRepartition, TypePowerUp powerUpType = TypePowerUp.NONE, params TypeChallenge[] typesAllow) {

        Dictionary<int, float> dicoPresencePerFloor = RandomToolUtil.GenerateRepartitionPW(100, nbrFloor, powerRepartition);

        int count = 0;
        for (int i = 0; i < properties ; i++) {
            if (dicoPresencePerFloor.Keys.Count > 0) {
                // The caller's list is overwritten to hold only the chosen floor, which makes
                // InitChallengeProperties draw there.
                listFreeFloor.Clear();
                float propertiesNbrPercent = RandomToolUtil.CalculateRandPercent();
                int floorachoose = RandomToolUtil.GetValueFromPercentInDico(dicoPresencePerFloor, propertiesNbrPercent);
                listFreeFloor.Add(floorachoose);
                var challengeFound = InitChallengeProperties(ref listFreeFloor, 1, typeReward, powerUpType, typesAllow);
                allChallenges.AddRange(challengeFound);
                RandomToolUtil.ReReparitionInDico(ref dicoPresencePerFloor, floorachoose, powerRepartition);
                count++;
            } else {
                // When the distribution has no floors left, it is rebuilt and the same reward is
                // retried, unless the whole pool is empty. In that case an error is logged and the
                // reward is skipped.
                if (TestIfChallengeContainerIsEmpty()) {
                    Debug.LogError("Pas assez de challenge pour ajouter ce reward : " + typeReward);
                } else {
                    //ReInit
                    dicoPresencePerFloor = RandomToolUtil.GenerateRepartitionPW(100, nbrFloor, powerRepartition);
                    i--;
                }
            }
        }
        if (count != properties) {
            Debug.LogError("Pas assez de challenge pour ajouter ce reward : " + typeReward);
        }

    }

    /// <summary>
    /// Each entry of powerUpObject places item.number rewards of its power-up type, using exponent
    /// 2.
    /// </summary>
    private void RepartitionPowerUpChallengeInChallenge(ref List<int> listFreeFloor, int nbrFloor) {
        float powerRepartition = 2f;
        foreach (var item in challengeDataContainer.powerUpObject) {
            RepartitionChallengeProperties(ref listFreeFloor, item.number, TypeReward.LootPowerUp, nbrFloor, powerRepartition, item.type, TypeChallenge.Permis_de_tuer, TypeChallenge.Cupidité, TypeChallenge.Chasseur_de_tresor);
        }
    }

    /// <summary>
    /// Returns true when every type list on every floor is empty, and also when the pool has no
    /// floors at all.
    /// </summary>
    private bool TestIfChallengeContainerIsEmpty() {
        foreach (int floor in dicoChallengeByFloor.Keys) {
            foreach (TypeChallenge type in dicoChallengeByFloor[floor].Keys) {
                if (dicoChallengeByFloor[floor][type].Count > 0) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Each iteration consumes one floor through GetRandChallenge. If no allowed type is available
    /// there, it retries on another floor with RETRIEVE_TYPE_CHALLENGE. For example, with floors
    /// [3,5], an empty draw on 3 falls back to 5 and the list ends empty. Any shortfall against
    /// `properties` is logged.
    /// </summary>
    private List<Challenge> InitChallengeProperties(ref List<int> listFreeFloor, int properties, TypeReward typeReward, TypePowerUp powerUpType = TypePowerUp.NONE, params TypeChallenge[] typesAllow) {
        List<Challenge> challengeGenerated = new List<Challenge>();
        for (int i = 0; i < properties; i++) {
            if (listFreeFloor.Count > 0) {
                int floor = 0;
                Challenge challengeChoosen = GetRandChallenge(ref listFreeFloor, ref floor, typesAllow);
                if (challengeChoosen==null) {
                    challengeChoosen = GetRandChallenge(ref listFreeFloor, ref floor, RETRIEVE_TYPE_CHALLENGE);
                }
                // A null challenge reaches InitChallenge, which only logs it, and it is not added
                // to the result.
                InitChallenge(challengeChoosen, typeReward, floor, powerUpType);
                if (challengeChoosen != null) {
                    challengeGenerated.Add(challengeChoosen);
                }
            }
        }
        if (challengeGenerated.Count != properties) {
            Debug.LogError(typeReward + " : challengeGenerated.Count : " + challengeGenerated.Count + " properties : " + properties);
        }
        return challengeGenerated;
    }
     
    /// <summary>
    /// Logs and returns for a null challenge; otherwise it forwards the reward, floor, power-up,
    /// event and power-attack count to the challenge.
    /// </summary>
    private void InitChallenge(Challenge challengeChoosen,TypeReward typeReward, int floor, TypePowerUp powerUpType = TypePowerUp.NONE) {
        if (challengeChoosen == null) {
            Logger.DebugLogGeneration(PhaseGeneration.Challenge, "SO BIG FAT ERROR : " + floor + " type reward loosed " + typeReward);
            return;
        }
        challengeChoosen.InitChallenge(typeReward, floor, powerUpType, OnGameEvent, challengeDataContainer.nbrPowerAttack);
    }

    /// <summary>
    /// First uses `floor` as a position in listFreeFloor, then overwrites it with the floor index
    /// removed from that position. For example, [2,4,7] with random 1 returns floor 4 and leaves
    /// [2,7]. An empty typesAllow accepts any non-empty type. The floor is consumed even when null
    /// is returned.
    /// </summary>
    private Challenge GetRandChallenge(ref List<int> listFreeFloor, ref int floor, params TypeChallenge[] typesAllow) {
        if (listFreeFloor.Count > 0) {
            floor = (listFreeFloor.Count > 1) ? RandomToolUtil.GenBetweenTwoValueIntExclude(0, listFreeFloor.Count) : 0;
            int index = listFreeFloor[floor];
            listFreeFloor.RemoveAt(floor);
            floor = index;

            List<TypeChallenge> availableType = new List<TypeChallenge>();
            if (typesAllow.Length == 0) {
                foreach (TypeChallenge type in dicoChallengeByFloor[index].Keys) {

                    if (dicoChallengeByFloor[index][type].Count > 0) {
                        availableType.Add(type);
                    }
                }
            } else {
                foreach (TypeChallenge type in typesAllow) {
                    if (dicoChallengeByFloor[index].ContainsKey(type) && dicoChallengeByFloor[index][type].Count > 0) {
                        availableType.Add(type);
                    }
                }
            }
            if (availableType.Count > 0) {
                index = RandomToolUtil.GenBetweenTwoValueIntExclude(0, availableType.Count);
                TypeChallenge type = availableType[index];
                // A random challenge of a random available type is taken and removed from the
                // pool.
                index = RandomToolUtil.GenBetweenTwoValueIntExclude(0, dicoChallengeByFloor[floor][type].Count);

                var challengeFound = dicoChallengeByFloor[floor][type][index];
                dicoChallengeByFloor[floor][type].Remove(challengeFound);
                return challengeFound;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds a loot place on the floor, marks it invalid and refreshes the super blocks so later
    /// placements skip it. The mystery object sits half a unit below the place. If the first search
    /// fails, the flag is reset to true and the search runs once more before logging an error.
    /// </summary>
    private void GenerateMysteryObject(Challenge challenge, Floor floor, List<SuperBlock> skipSuperBlocks, int index) {
        bool bottomVerification = true;
        var position = floor.SuperBlocksManager.ChooseRandomPlace(RuleObject.Loot, ref bottomVerification);
        if (position != null) {
            floor.SuperBlocksManager.SetPlaceNotValid(position, RuleObject.Loot);

            floor.SuperBlocksManager.UpdateDataSuperBlocks();
            var mysteryMesh = challengeDataContainer.GetRewardObject(TypeReward.LootMysteryObject);
            var mysteryMeshCreated = GenerateChallengeGO(mysteryMesh, floor, position.xPosition, position.yPosition - 0.5f, true);
            // The INDEX_ suffix carries the key from the mystery object data.
            mysteryMeshCreated.name = mysteryMeshCreated.name + "INDEX_" + index;
            AddChallengeProperties(mysteryMeshCreated, challenge);
        } else {
            bottomVerification = true;
            position = floor.SuperBlocksManager.ChooseRandomPlace(RuleObject.Loot, ref bottomVerification);
            if (position != null) {
                floor.SuperBlocksManager.SetPlaceNotValid(position, RuleObject.Loot);
                floor.SuperBlocksManager.UpdateDataSuperBlocks();
                var mysteryMesh = challengeDataContainer.GetRewardObject(TypeReward.LootMysteryObject);
                var mysteryMeshCreated = GenerateChallengeGO(mysteryMesh, floor, position.xPosition, position.yPosition - 0.5f, true);
                mysteryMeshCreated.name = mysteryMeshCreated.name + "INDEX_" + index;
                AddChallengeProperties(mysteryMeshCreated, challenge);
            } else {
                Debug.LogError("Impossible de générer un object mystery : " + index + " dans le floor : " + floor.indexFloor);
            }
        }
    }

    /// <summary>
    /// Instantiates the prefab under the floor's loot container and places it at (posX, posY),
    /// locally by default. The position is a Vector2, so z becomes 0. The name is the prefab name
    /// plus posX_posY. A null prefab returns null.
    /// </summary>
    public static GameObject GenerateChallengeGO(GameObject prefabGo, Floor floor, float posX, float posY, bool isLocalPos = true, bool soundAtAppear = true) {
        if (prefabGo != null) {
            GameObject go = GameObject.Instantiate(prefabGo);
            Vector2 pos = go.transform.position;
            go.transform.parent = floor.lootContainer.transform;
            pos.x = posX;
            pos.y = posY;
            if (isLocalPos) {
                go.transform.localPosition = pos;
            } else {
                go.transform.position = pos;
            }
            go.name = prefabGo.name + posX + "_" + posY;
            // With soundAtAppear false, the appear sound is turned off on the Spine entity when
            // one exists.
            if (!soundAtAppear) {
                SpineEntity spineEntity = go.GetComponent<SpineEntity>();
                if (spineEntity != null) {
                    spineEntity.SetLaunchSoundAppear(false);
                }
            }
            return go;
        }
        return null;
    }

    /// <summary>
    /// The added component lets OnUpdateChallenge get from a dropped object back to its challenge.
    /// </summary>
    private GameObject AddChallengeProperties(GameObject challengeGo, Challenge challenge) {
        challenge.AddObject(challengeGo);
        var challengeObjProperties = challengeGo.AddComponent<ChallengeObjectProperties>();
        challengeObjProperties.SetChallenge(challenge);
        return challengeGo;
    }
    #endregion Property Generation

    #region CHALLENGE COMPLETED
    /// <summary>
    /// Expects args[0] as the reward type, args[1] as the floor index and args[2] as the dropped
    /// object. The whole array is passed on to OnCompletedChallenge. Objects without
    /// ChallengeObjectProperties or a challenge are ignored, and completion runs only when
    /// RemoveObject returns true.
    /// </summary>
    public void OnUpdateChallenge(params object[] args) {
        TypeReward rewardType = (TypeReward)(int)args[0];
        int indexFloor = (int)args[1];
        GameObject goDropped = (GameObject)args[2];
        ChallengeObjectProperties props = goDropped.GetComponent<ChallengeObjectProperties>();
        if (props != null) {
            Challenge challenge = props.GetChallenge();
            if (challenge != null) {
                var hasCompleted = challenge.RemoveObject(goDropped);
                if (hasCompleted) {
                    OnCompletedChallenge(challenge, goDropped.transform.localPosition, level.floorDictionnary[indexFloor], args);
                }
            }
        }
    }

    /// <summary>
    /// A None reward only marks the challenge completed. Otherwise the reward prefab is spawned at
    /// the challenge's stored reward position, if it has one. Failing that, treasure-hunt and
    /// power-attack challenges use the world position in args[3] and args[4]. Other challenges use
    /// the given local position with y truncated and lowered by 0.35; for example, 4.8 gives 3.65.
    /// A SecretDoor reward keeps the position unchanged.
    /// </summary>
    public void OnCompletedChallenge(Challenge completedChallenge, Vector2 rewardPosition, Floor floor, params object[] args) {
        switch (completedChallenge.GetChallengeReward()) {
            case TypeReward.None:
                break;
            default:
                var rewardPrefab = challengeDataContainer.GetRewardObject(completedChallenge.GetChallengeReward());
                var posProperty = completedChallenge.ThereIsRewardPosition();
                GameObject createdReward;
                if (posProperty != null) {
                    Vector3 pos = completedChallenge.GetRewardPositionVector();
                    createdReward = GenerateChallengeGO(rewardPrefab, floor, pos.x, pos.y);
                } else {
                    bool isLocalPos = true;
                    if (completedChallenge.GetChallengeReward() != TypeReward.SecretDoor) {
                        switch (completedChallenge.GetChallengeType()) {
                            case TypeChallenge.Chasseur_de_tresor:
                            case TypeChallenge.Secret_Power_Attack:
                                isLocalPos = false;
                                // These casts require args to hold floats at positions 3 and 4.
                                rewardPosition.x = (float)args[3];
                                rewardPosition.y = (float)args[4];
                                break;
                            default:
                                rewardPosition.y = (int)rewardPosition.y - 0.35f;
                                break;
                        }
                    }
                    createdReward = GenerateChallengeGO(rewardPrefab, floor, rewardPosition.x, rewardPosition.y, isLocalPos);
                }

                // Registers the revealed door, finds the room this challenge opens, and gets or
                // creates that room's door, linking the two doors to each other. For loot rooms,
                // the room's challenge ends at the room door and its reward appears 3.5 above it.
                // Power-attack rooms get the gold skin on both doors instead.
                if (completedChallenge.GetChallengeReward() == TypeReward.SecretDoor) {
                    OnGameEvent.Invoke(GameEvent.AddInteractElement, InteractElement.SecretDoor, true, createdReward);
                    var index = GetIndexFromChallenge(completedChallenge);
                    if (index != -1) {
                        SecretDoor secretdoor = createdReward.GetComponent<SecretDoor>();
                        secretdoor.PlayAppearSound();
                        var roomGo = GetRoomChallengeAvailable(index);
                        secretdoor.SetChallengeDoor(roomGo);
                        OnGameEvent.Invoke(GameEvent.AddInteractElement, InteractElement.SecretDoor, false, roomGo);
                        SecretDoor roomDoor = roomGo.GetComponent<SecretDoor>();
                        roomDoor.isInChallengeRoom = true;
                        roomDoor.indexFloor = index;
                        roomDoor.SetChallengeDoor(createdReward);
                        if (completedChallenge.GetChallengeType() != TypeChallenge.Secret_Power_Attack) {
                            roomDoor.challengeRoom = dicoChallengeInRoom[roomDoor.indexFloor];
                            dicoChallengeInRoom[roomDoor.indexFloor].objectToActivateAtEnd = roomGo;
                            Vector3 pos = Vector3.zero;
                            pos.y += 3.5f;
                            dicoChallengeInRoom[roomDoor.indexFloor].SetRewardPosition(roomGo, pos);
                        } else {
                            secretdoor.GetSpineManagerComponent().SetSkin("gold");
                            roomDoor.GetSpineManagerComponent().SetSkin("gold");
                        }
                    } else {
                        Debug.LogError("No floor available challenge secret room : " + completedChallenge.GetChallengeType());
                    }
                } else if (completedChallenge.GetChallengeReward() == TypeReward.LootBonusObject) {
                    // Bonus objects report to the shared bonus challenge, so picking them up goes
                    // through OnUpdateChallenge.
                    AddChallengeProperties(createdReward, bonusObjectChallenge);
                } else if (completedChallenge.GetChallengeReward() == TypeReward.LootPowerUp) {
                    PowerUpData data = new PowerUpData(completedChallenge.GetRewardPowerUpType(), 1);
                    PlayerPowerUp.InitPowerUpGo(createdReward, data, false);
                    OnGameEvent.Invoke(GameEvent.AddInteractElement, InteractElement.LootPowerUp, false, createdReward);
                }

                // Set only for a room challenge by the SecretDoor branch, so finishing a room
                // signals the win on its door and ends the room timer.
                if (completedChallenge.objectToActivateAtEnd != null) {
                    var secretdoor = completedChallenge.objectToActivateAtEnd.GetComponent<SecretDoor>();
                    secretdoor.EndChallengeWin();
                    OnGameEvent.Invoke(GameEvent.SecretRoom_EndTimer);
                }
                break;
        }
        // Set for every reward type, None included, so Debug_UnlockChallenge skips the challenge
        // afterwards.
        completedChallenge.isCompleted = true;
        Logger.DebugLogGeneration(PhaseGeneration.Challenge, "[ChallengeCompleted] type : " + completedChallenge.GetChallengeType() + " Reward : " + completedChallenge.GetChallengeReward());
    }

    /// <summary>
    /// Linear search by reference. It returns -1 when the challenge does not open a secret room.
    /// </summary>
    private int GetIndexFromChallenge(Challenge completedChallenge) {
        foreach (var floor in dicoChallengebySecretRoom.Keys) {
            if (completedChallenge == dicoChallengebySecretRoom[floor]) {
                return floor;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the cached door for the floor, or creates it through the floor's SetExitDoor,
    /// parents it to the loot container and caches it.
    /// </summary>
    public GameObject GetRoomChallengeAvailable(int floorIndex) {
        if (dicoGoDoorByIndexFloorSecretRoom.ContainsKey(floorIndex)) {
            return dicoGoDoorByIndexFloorSecretRoom[floorIndex];
        }
        Floor floor = level.floorDictionnary[floorIndex];
        var prefabDoor = challengeDataContainer.GetChallengeObject(ChallengeObject.SecretDoor);
        var secretRoom = floor.SetExitDoor(prefabDoor);
        secretRoom.transform.SetParent(floor.lootContainer.transform);
        dicoGoDoorByIndexFloorSecretRoom.Add(floorIndex, secretRoom);
        return secretRoom;
    }

    /// <summary>
    /// Completes every unfinished challenge on an existing floor. Non-treasure-hunt challenges are
    /// completed directly at their first object's local position, with no extra args. For
    /// treasure-hunt challenges, the first object's secret square is made to fall instead, so the
    /// reward comes through the normal drop path.
    /// </summary>
    public void Debug_UnlockChallenge() {
        foreach (var item in allChallenges) {
            if (item != null && !item.isCompleted && level != null && level.floorDictionnary != null && level.floorDictionnary.ContainsKey(item.indexLevel)) {
                if (item.GetChallengeType() != TypeChallenge.Chasseur_de_tresor) {
                    GameObject go = item.GetFirstGo();
                    if (go) {
                        OnCompletedChallenge(item, go.transform.localPosition, level.floorDictionnary[item.indexLevel]);
                    }
                } else {
                    GameObject go = item.GetFirstGo();
                    if (go != null) {
                        var secretSquare = go.GetComponent<SecretSquare>();
                        if (secretSquare != null) {
                            secretSquare.InitFall(1, 5);
                        }
                    }
                }
            }
        }
    }
    #endregion CHALLENGE COMPLETED

    #region Debug
    /// <summary>
    /// Logs the number of assigned challenges and then each challenge with a secret-door or
    /// bonus-object reward, together with its floor.
    /// </summary>
    private void DebugDisplay() {
        Debug.LogError(allChallenges.Count);
        foreach (Challenge challenge in allChallenges) {
            if (challenge != null) {
                if (challenge.GetChallengeReward() == TypeReward.SecretDoor || challenge.GetChallengeReward() == TypeReward.LootBonusObject) {
                    Debug.LogError("ChallengeType : " + challenge.GetChallengeType() + " ChallengeReward : " + challenge.GetChallengeReward() + " index floor : " + challenge.indexLevel);
                }
            }
        }
    }
    #endregion
}
