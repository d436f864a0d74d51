/*
 * Splits a floor into a grid of superblocks, each a stack of blocks, and then decides where
 * generated objects may go: it maps square positions to their superblock and block, tracks which
 * places stay valid for each RuleObject, and picks weighted random superblocks, blocks and places.
 * CalculateSuperBlockAndBlock must run first, because it builds superBlocks, fills the per-rule
 * dictionaries through InitGenVarSuperBlocks and then invalidates squares around the entrance, the
 * exit and the floor edges. A placement goes from ChooseRandomPlace through ChooseIndexSuperBlock
 * to ChoosePositionFromIndexSB and ChooseBlock. SetPlaceNotValid queues changed superblocks for
 * UpdateDataSuperBlocks. ProcessPowerKeyReparition separately spreads power keys over rows of
 * superblocks, fills dicoBaseZoneByYSB and locks the space around them. SquareType entries are
 * created lazily and cached in dicoSquareType.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SuperBlocksManager
{
    /// <summary>
    /// With HEIGHT_SUPERBLOCK_INSQUARE at 6, each block row is 6 / 2 = 3 squares tall, which is the
    /// divisor CreateSquareTypeFromPosition uses for the block row.
    /// </summary>
    public const  int NBR_HEIGHT_SUPERBLOCK = 2;  //nbr de block dans un SuperBloc
    /// <summary>
    /// Used as squares per block across (widthSuperblockInSquare and the block column in
    /// CreateSquareTypeFromPosition), and also as the divisor of the floor width in blocks when
    /// columns are sized.
    /// </summary>
    private const int WIDTH_SUPERBLOCK_INBLOCK = 3;
    public const  int HEIGHT_SUPERBLOCK_INSQUARE = 6;

    /// <summary>
    /// Starts at 3, the minimum column count. CalculateSuperBlockAndBlock overwrites and increments
    /// it, so afterwards it holds the real number of columns, and a second call would start from
    /// that count.
    /// </summary>
    private int NBR_SUPERBLOCK_HORIZONTAL = 3;  //nbr de superblock en largeur
    private Floor floor;
    /// <summary>
    /// This class never assigns nbrSuperBlocksY, heightLastBlock or heightLastSuperBlock, so they
    /// must be set before CalculateSuperBlockAndBlock. nbrSuperBlocksY is also the index stride
    /// between neighbouring columns in superBlocks.
    /// </summary>
    public int nbrSuperBlocksY;
    public int heightLastBlock;
    public int heightLastSuperBlock;
    /// <summary>
    /// Filled column by column: index = column * nbrSuperBlocksY + row. So index + nbrSuperBlocksY
    /// is the same row one column to the right, index + 1 is the next row (higher y), and indices 0
    /// to nbrSuperBlocksY - 1 form column 0.
    /// </summary>
    public List<SuperBlock> superBlocks = new List<SuperBlock>();
    /// <summary>
    /// Width of a standard column in squares (blocks per column * 3); a narrower last column is not
    /// reflected here.
    /// </summary>
    private int widthSuperblockInSquare;

    /// <summary>
    /// Sum of PlatformOneWay places over all superblocks, taken as each is built and before any
    /// zone is invalidated.
    /// </summary>
    public int nbrTotalSquareAvailableStart = 0;
    /// <summary>
    /// When true, ChooseIndexSuperBlock rebuilds locks and weights from block data once every
    /// superblock is exhausted for a rule.
    /// </summary>
    public bool canForceResetUnlock = false;
    /// <summary>
    /// Per rule, the superblocks already picked in the current round; ChooseIndexSuperBlock gives
    /// them zero weight until the list is cleared.
    /// </summary>
    private Dictionary<RuleObject, List<SuperBlock>> superblockAlreadyChoosen = new Dictionary<RuleObject, List<SuperBlock>>();
    /// <summary>
    /// Per rule, how many superblocks were unlocked at the last clean; once the chosen list reaches
    /// this count, a new round starts.
    /// </summary>
    private Dictionary<RuleObject, int> currentCountSbCanBeChoosen = new Dictionary<RuleObject, int>();
    /// <summary>
    /// Per rule, the superblocks whose counts changed through SetPlaceNotValid and wait for
    /// UpdateDataSuperBlocks; the Contains check keeps each superblock in a list only once.
    /// </summary>
    private Dictionary<RuleObject, List<SuperBlock>> superblockToUpdate = new Dictionary<RuleObject, List<SuperBlock>>();
    /// <summary>
    /// Keyed by the superblock row index of each power-key line; stays null until
    /// RepartitionPowerKeyByLine runs.
    /// </summary>
    private Dictionary<int, BaseZone> dicoBaseZoneByYSB;

    /// <summary>
    /// Maps a position key to the square's superblock, block and place index. CreateSquareType adds
    /// no entry when mapping fails, so a failed lookup is computed again on the next request.
    /// </summary>
    public Dictionary<string, SquareType> dicoSquareType = new Dictionary<string, SquareType>();

    public SuperBlocksManager(Floor floor)
    {
        this.floor = floor;
    }

    public void CalculateSuperBlockAndBlock()
    {
        int nbrBlockInSuperBlockX = 0;      //nbr de Block dans un SuperBloc
        int remainingBlockLargeur = 0;      //nbr de bloc resuant pour faire le dernier SuperBloc
        int remainingBlockLargeurCompo = 0;
        // Worked trace for a floor 10 blocks wide: 10 % 3 = 1 and 10 / 3 = 3, so the column count
        // becomes 3 and the base width is 10 / 3 = 3 blocks. The remainder of 1 then adds a fourth
        // column of 1 block, giving 3 + 3 + 3 + 1 = 10.
        int remainingBlockModulo = floor.NnbrBlocLargeur % WIDTH_SUPERBLOCK_INBLOCK;
        remainingBlockLargeurCompo = floor.NnbrBlocLargeur / WIDTH_SUPERBLOCK_INBLOCK;
        // This step can only raise the column count, so narrow floors keep 3. For example, 8
        // blocks gives a base width of 8 / 3 = 2, and the remainder of 2 then makes four columns
        // of 2.
        if (remainingBlockLargeurCompo >= NBR_SUPERBLOCK_HORIZONTAL)
        {
            NBR_SUPERBLOCK_HORIZONTAL = remainingBlockLargeurCompo;
        }
        int base_nbrBlockInSuperBlockX = floor.NnbrBlocLargeur / NBR_SUPERBLOCK_HORIZONTAL;

        nbrBlockInSuperBlockX = base_nbrBlockInSuperBlockX;
        remainingBlockLargeur = base_nbrBlockInSuperBlockX;

        widthSuperblockInSquare = nbrBlockInSuperBlockX * WIDTH_SUPERBLOCK_INBLOCK;
         // le dernier block de la ligne peut etre different en taille car il reste quelque blocks de place

        if (remainingBlockModulo != 0)
        {
            NBR_SUPERBLOCK_HORIZONTAL++;
            remainingBlockLargeur = remainingBlockModulo;
        }

        // A leftover wider than a normal column is split into more columns. For 5 blocks the base
        // width is 1 and the remainder 2 gives four columns; 2 / 1 = 2 then adds one more column,
        // and the last width drops to 1, so there are five columns of 1 block each.
        if (remainingBlockLargeur > nbrBlockInSuperBlockX && nbrBlockInSuperBlockX > 0)
        {
            int remainIncInblocST = remainingBlockLargeur / nbrBlockInSuperBlockX;
            NBR_SUPERBLOCK_HORIZONTAL += remainIncInblocST - 1; 
            remainingBlockLargeur = nbrBlockInSuperBlockX;
        }

        Logger.DebugLogGeneration(PhaseGeneration.CalculateData_BlockModelData, "Start SuperBlock Gen Floor : " + floor.indexFloor + " " + floor.NnbrBlocLargeur
            + " nbr supreblock Y : " + nbrSuperBlocksY
            + " nbr block by supreblock : " + nbrBlockInSuperBlockX);
        // Columns are laid out left to right from the floor's first block, and startBlockPosition
        // moves on by each column's width.
        int startBlockPosition = floor.StartBlocPositionFloor;
        bool isLastPart = false;
        for (int i = 0; i < NBR_SUPERBLOCK_HORIZONTAL; i++)
        {
            int indexX = -1;   //Position X du block de depar dans la grille
            int indexExitX = -1;     //Postion X du bloc de fin dans la grille

            // The last column takes the remainder width and is flagged so the SuperBlock
            // constructor can size it.
            if (i == NBR_SUPERBLOCK_HORIZONTAL - 1)
            {
                nbrBlockInSuperBlockX = remainingBlockLargeur;
                isLastPart = true;
            }
                
            // The exit block index goes only to the column whose half-open block range [start,
            // start + width) contains it; every other column gets -1.
            if (floor.exit != null && startBlockPosition <= floor.indexExitBloc && startBlockPosition + nbrBlockInSuperBlockX > floor.indexExitBloc)
            {
                indexExitX = floor.indexExitBloc;
            }
            for (int j = 0; j < nbrSuperBlocksY; j++)
            {
                //positionner les blocks des mur et les portes du debut et de fin
                indexX = -1;
                // Only the bottom superblock (row 0) of the column that contains the entrance
                // receives its block index.
                if (j == 0 && (startBlockPosition <= floor.indexEntranceBloc && startBlockPosition + nbrBlockInSuperBlockX > floor.indexEntranceBloc))
                {
                    indexX = floor.indexEntranceBloc;
                }
                // Passes the top-row flag for the last row, the first-column flag for column 0,
                // the last-column flag and the floor's oneWayToHelp.
                SuperBlock superBlock = new SuperBlock(startBlockPosition, j, nbrBlockInSuperBlockX, indexX, indexExitX, (j == nbrSuperBlocksY - 1), heightLastSuperBlock, heightLastBlock, (i == 0), isLastPart, floor.oneWayToHelp);
                superBlocks.Add(superBlock);
                nbrTotalSquareAvailableStart += superBlock.GetNbrPlacesAllow(RuleObject.PlatformOneWay);
            }
            startBlockPosition += nbrBlockInSuperBlockX;
        }
        
        // Must run before InvalidateAllZones. SetPlaceNotValid indexes superblockToUpdate and
        // superblockAlreadyChoosen by rule and would throw KeyNotFoundException if they were still
        // empty.
        InitGenVarSuperBlocks();
        InvalidateAllZones();

        DebugDisplay();
    }

    /// <summary>
    /// Removes PlatformSolid from the squares that frame the entrance and exit and from the floor's
    /// outer columns. With entranceX 10, columns 8 and 12 are cleared for rows 0 to 3, and row 3
    /// from 8 to 12 is cleared with EnemySol passed as the extra rule list.
    /// </summary>
    private void InvalidateAllZones()
    {
        //le zone d'entree / de sortie - donc les blocs sous l'entrer/sortie
        InvalidateZone(floor.entranceX - 2, floor.entranceX - 2, 0, 3, RuleObject.PlatformSolid); 
        InvalidateZone(floor.entranceX + 2, floor.entranceX + 2, 0, 3, RuleObject.PlatformSolid);
        InvalidateZone(floor.entranceX - 2, floor.entranceX + 2, 3, 3, RuleObject.PlatformSolid, RuleObject.EnemySol);
        if(floor.exit != null)
        {
            // The exit side columns are cleared from oneWayToHelp up to the floor height, and only
            // when the floor has an exit.
            InvalidateZone(floor.exitX - 2, floor.exitX - 2, floor.oneWayToHelp, floor.HeightFloor, RuleObject.PlatformSolid); 
            InvalidateZone(floor.exitX + 2, floor.exitX + 2, floor.oneWayToHelp, floor.HeightFloor, RuleObject.PlatformSolid);
        }
        
        // endX - 1 and startX are treated as the right and left edge columns and are cleared over
        // the full height.
        InvalidateZone(floor.endX - 1, floor.endX - 1, 0, floor.HeightFloor, RuleObject.PlatformSolid);

        InvalidateZone(floor.startX, floor.startX, 0, floor.HeightFloor, RuleObject.PlatformSolid);
    }
    
    private void GenerateSquareData()
    {
        for (int x = floor.startX; x <= floor.endX; x++)
        {
            for (int y = 0; y <= floor.HeightFloor; y++)
            {
                string keyPosition = x + "_"+y;
                SquareType type = GetOrCreateSquareType(keyPosition); 
                if (type != null)
                {
                    SquareUtil.SetObjectSquareAsChild(type.originSquare, floor.Level.CurrentRuleLevel.GetTypeObject<RulePlatformWall>().GetDefault(RuleObject.PlatformSolid), "DebugViewFront", 0, "newCHild");
                }
            }
        }
    }

    /// <summary>
    /// Both ranges include their end values. Squares that map to no block are skipped, and squares
    /// already unavailable for ruleObject are left alone. With no extra rules, ruleObject itself is
    /// passed as the extra list, so ForcePlaceNotValid always receives at least one rule.
    /// </summary>
    private void InvalidateZone(int startPositionX, int maxPostionX, int startPositionY, int maxPositionY, RuleObject ruleObject, params RuleObject[] ruleObjectsOther)
    {
        for (int i = startPositionX; i <= maxPostionX; i++)
        {
            for (int j = startPositionY; j <= maxPositionY; j++)
            {
                string keyPosition = IntPosition.GetKeyFromPosition(i, j);
                SquareType sqType = floor.SuperBlocksManager.GetOrCreateSquareType(keyPosition);

                if(sqType != null)
                {
                    if (IsPlaceAvailable(ruleObject, sqType.position, false))
                    {
                        if (ruleObjectsOther.Length <= 0 )
                        {
                            SetPlaceNotValid(sqType, ruleObject, false, ruleObject);
                        }
                        else
                        {
                            SetPlaceNotValid(sqType, ruleObject, false, ruleObjectsOther);
                        }
                    }
                }
                
            }
        }
    }


    //GenerationBloc

    public void InitGenVarSuperBlocks()
    {
        // Every enum value gets both its round state and an empty update queue, so later indexing
        // by any rule finds an entry.
        foreach (RuleObject t in (RuleObject[])System.Enum.GetValues(typeof(RuleObject)))
        {
            CleanCurrentGenVarSuperBlock(t);
            superblockToUpdate[t] = new List<SuperBlock>();
        }
    }

    /// <summary>
    /// return true si la variable statique changement entre les 2, donc il faut reset les variables
    /// </summary>
    public bool CleanCurrentGenVarSuperBlock(RuleObject ruleObject)
    {
        bool isFullReset = false;
        // Starts a new round for the rule: the chosen list is created or emptied, and the number
        // of unlocked superblocks is counted again.
        if (!superblockAlreadyChoosen.ContainsKey(ruleObject))
        {
            superblockAlreadyChoosen.Add(ruleObject, new List<SuperBlock>());
        }
        else
        {
            superblockAlreadyChoosen[ruleObject].Clear();
        }

        // This count is the round length that HaveToResetSaveVar compares against; it is 0 when
        // every superblock is locked for the rule.
        int lastCount = superBlocks.FindAll(s => s.IsUnlock(ruleObject)).Count;
        if (!currentCountSbCanBeChoosen.ContainsKey(ruleObject))
        {
            currentCountSbCanBeChoosen.Add(ruleObject, lastCount);
        }
        else
        {
            currentCountSbCanBeChoosen[ruleObject] = lastCount;
        }
        if (lastCount == 0)
        {
            isFullReset = true;
        }
        return isFullReset;
    }
    /// <summary>
    /// return true si on a deja choisit tout les superblocks disponible
    /// </summary>
    public bool HaveToResetSaveVar(RuleObject ruleObject)
    {
        // Uses >= rather than ==, so the round also ends when SetPlaceNotValid has pushed the
        // chosen list past the stored count.
        if(superblockAlreadyChoosen.ContainsKey(ruleObject) && currentCountSbCanBeChoosen.ContainsKey(ruleObject))
        {
            return (superblockAlreadyChoosen[ruleObject].Count >= currentCountSbCanBeChoosen[ruleObject]);
        }
        // A rule with no state yet reports true, so the caller runs CleanCurrentGenVarSuperBlock,
        // which creates the entries.
        Debug.LogError("[HaveToResetSaveVar] MEGA ERROR " + ruleObject + " Floor : " + floor.indexFloor);
        return true;
    }

    /// <summary>
    /// Retourne un IntPosition valide pour le ruleObject
    /// </summary>
    public IntPosition  ChooseRandomPlace(RuleObject ruleObject, ref bool canContinueGen, float difficulty = 1)
    {
        // A new round starts once every superblock counted as unlocked has been used.
        if (HaveToResetSaveVar(ruleObject))
        {
            CleanCurrentGenVarSuperBlock(ruleObject);
        }
        IntPosition position = null;
        // canContinueGen is only ever set to false, never to true, so the caller must pass true.
        // The result is null when generation must stop or when the chosen block has no place left.
        int index = ChooseIndexSuperBlock(ruleObject, ref canContinueGen);
        if (canContinueGen)
        {
            position = ChoosePositionFromIndexSB(index, ruleObject);
        }


        return position;
    }

    private int ChooseIndexSuperBlock(RuleObject ruleObject, ref bool canContinueGen, int indexRec = 0)
    {
        // Keeps one weight per superblock, with zero for locked or already chosen ones, so the
        // index from CalculateIndexFromListWeight addresses superBlocks directly. For example,
        // weights [2, 0, 1] mean the middle superblock cannot be drawn.
        List<float> listWeight = new List<float>();
        float originalSum = 0;
        foreach (SuperBlock superBlk in superBlocks)
        {
            if (!superBlk.IsLock(ruleObject) && !superblockAlreadyChoosen[ruleObject].Contains(superBlk))
            {
                listWeight.Add(superBlk.GetWeight(ruleObject));
                originalSum += superBlk.GetWeight(ruleObject);
            }
            else
            {
                listWeight.Add(0);
            }
        }
        // On the first pass, a total weight of zero triggers a new round and an optional rebuild,
        // then one retry with indexRec 1. A second zero sets canContinueGen to false, and
        // ChooseRandomPlace then ignores the returned index.
        if (indexRec == 0)
        {
            if (originalSum == 0)
            {
                CleanCurrentGenVarSuperBlock(ruleObject);
                
                if (canForceResetUnlock)
                    ForceRecalculatePlaceAvailable(ruleObject);
                return ChooseIndexSuperBlock(ruleObject, ref canContinueGen, 1);
            }
        }else if(originalSum == 0)
        {
            canContinueGen = false;
        }
        return RandomToolUtil.CalculateIndexFromListWeight(listWeight);
    }

    public void ForceRecalculatePlaceAvailable(RuleObject ruleObject)
    {
        // Sums the places still open for the rule in each block of a superblock. A superblock with
        // at least one, for example blocks with 2, 0 and 3 giving 5, gets its lock reset with that
        // count and its weight recomputed; superblocks with none keep their state.
        foreach(SuperBlock sb in superBlocks)
        {
            int sumPlaceByBlock = 0;
            foreach(Block bk in sb.blocks)
            {
                sumPlaceByBlock += bk.GetNbrPlaceAtTrue(ruleObject);
            }
            if (sumPlaceByBlock > 0)
            {
                sb.ForceResetLock(ruleObject, sumPlaceByBlock);
                sb.CalculateWeight(ruleObject);
            }
        }
    }

    private Block ChooseBlock(RuleObject ruleObject, int currentIndexChoosenOne)
    {
        // Uses the same weighting as ChooseIndexSuperBlock, one entry per block with zero for
        // locked blocks, so the result indexes superBlock.blocks directly.
        List<float> listWeight = new List<float>();

        SuperBlock superBlock = superBlocks[currentIndexChoosenOne];
        foreach (Block blk in superBlock.blocks)
        {
            if (!blk.IsLock(ruleObject))
            {
                listWeight.Add(blk.GetWeight(ruleObject));
            }
            else
            {
                listWeight.Add(0);
            }
        }

        int iT = RandomToolUtil.CalculateIndexFromListWeight(listWeight);
        
        return superBlock.blocks[iT];
    }

    /// <summary>
    /// Recalcul les data des superblocks concerne
    /// </summary>
    public void UpdateDataSuperBlocks()
    {
        // Recomputes each queued superblock for the rule whose counts changed. The queues are
        // emptied in a second pass; only list contents change, so enumerating Keys stays valid.
        foreach (RuleObject ruleObject in superblockToUpdate.Keys)
        {
            foreach (SuperBlock superBk in superblockToUpdate[ruleObject])
            {
                superBk.UpdateSuperBlocks(ruleObject);
            }
        }
        foreach (RuleObject ruleObject in superblockToUpdate.Keys)
        {
            superblockToUpdate[ruleObject].Clear();
        }
    }


    //Dictionnary SquareType :

    public bool IsPlaceAvailable(RuleObject ruleObject, IntPosition position, bool needToBeNotNull = false)
    {
        // The lookup may create the cache entry; the block then decides availability from the
        // square's place index. Positions outside every block return false.
        SquareType sqT = GetOrCreateSquareType(position);
        if (sqT != null)
        {
            return sqT.block.IsValidPlace(ruleObject, sqT.indexPosBlock);
        }
        else
        {
            // needToBeNotNull only logs an error; the method still returns false.
            if (needToBeNotNull)
            {
                Debug.LogError("needToBeNotNull");
            }
            if (dicoSquareType.ContainsKey(position.keyPosition))
            {
                dicoSquareType.Add(position.keyPosition, null);
            }
            return false;
        }
    }

    
    /// <summary>
    /// Resolves the position through the cache and delegates; a position that maps to no block
    /// changes nothing.
    /// </summary>
    public void SetPlaceNotValid(IntPosition position, RuleObject ruleObject, bool updateAlreadyChoosen = false, params RuleObject[] ruleObjectsOther)
    {
        SetPlaceNotValid(GetOrCreateSquareType(position), ruleObject, updateAlreadyChoosen, ruleObjectsOther);
        
    }

    /// <summary>
    /// return true s'il y avai modif
    /// </summary>
    public bool SetPlaceNotValid(SquareType sqT, RuleObject ruleObject, bool updateAlreadyChoosen = false, params RuleObject[] ruleObjectsOther)
    {
        if (sqT != null)
        {
            // ForcePlaceNotValid's return value drives all bookkeeping, so invalidating a place
            // that is already invalid changes no count.
            bool isModif = sqT.block.ForcePlaceNotValid(ruleObject, sqT.indexPosBlock, ruleObjectsOther);
            if (isModif)
            {
                // The superblock's allowed count for ruleObject drops by exactly one for each
                // modified square.
                sqT.superBlock.UpdateNbrPlaceAllowRule(ruleObject, -1);

                // Needs InitGenVarSuperBlocks to have run; otherwise the dictionary lookup throws
                // KeyNotFoundException.
                if (!superblockToUpdate[ruleObject].Contains(sqT.superBlock))
                {
                    superblockToUpdate[ruleObject].Add(sqT.superBlock);
                }
                // With updateAlreadyChoosen, the superblock is skipped by ChooseIndexSuperBlock
                // for the rest of the current round.
                if (updateAlreadyChoosen && !superblockAlreadyChoosen[ruleObject].Contains(sqT.superBlock))
                {
                    superblockAlreadyChoosen[ruleObject].Add(sqT.superBlock);
                }
            }
            // The debug square is drawn even when nothing changed.
            if (Logger.CanDebugLogGenerationGo(DebugLogGo.PlatformSetPlaceNotValid))
            {
                Logger.DisplayDebugColorSquare(DebugLogGo.PlatformSetPlaceNotValid, floor, sqT.position, Color.red, 1f, 1f, "", 1f, 4, "DebugView", false);
            }
            return isModif;
        }
        return false;
    }

    //SquareType dictionnary :
    public SquareType GetOrCreateSquareType(string keyPosition, bool isRequired = false)
    {
        // Computes only on the first request for a key; GetSquareType then returns null if
        // creation added nothing.
        if (!dicoSquareType.ContainsKey(keyPosition))
        {
            IntPosition position = IntPosition.GetIntPositionFromKey(keyPosition);
            CreateSquareType(position, isRequired);
        }
        return GetSquareType(keyPosition);
    }

    public SquareType GetOrCreateSquareType(IntPosition position, bool isRequired = false)
    {
        if (!dicoSquareType.ContainsKey(position.keyPosition))
        {
            CreateSquareType(position, isRequired);
        }
        return GetSquareType(position);
    }

    /// <summary>
    /// A failed mapping is reported only under the debug flag, and no placeholder is stored.
    /// </summary>
    public void CreateSquareType(IntPosition position, bool isRequired = false)
    {
        if (!CreateSquareTypeFromPosition(position, isRequired))
        {
            if (Logger.CanDebugLogGenerationGo(DebugLogGo.PlatformCreateSquareNotValid))
            {
                Debug.LogError("PlatformCreateSquareNotValid : " + position.keyPosition, floor.Plaforms.GetSquarePlatform(position.keyPosition));
                Logger.DisplayDebugColorSquare(DebugLogGo.PlatformCreateSquareNotValid, floor, position, Color.red, 1f, 1f, "", 1f, 10, "DebugView", false);
            }
        }
    }
    public SquareType GetSquareType(string keyPosition)
    {
        if (dicoSquareType.ContainsKey(keyPosition))
        {
            return dicoSquareType[keyPosition];
        }
        return null;
    }

    public SquareType GetSquareType(IntPosition position)
    {
        return GetSquareType(position.keyPosition);
    }

    public bool PositionContainRuleObject(RuleObject platformSolid, IntPosition intPosition)
    {
        // Reads the cache without creating entries, so positions never resolved return false; it
        // compares the square's single stored ruleObjectContains, and any rule can be passed
        // despite the parameter name.
        SquareType sqType = GetSquareType(intPosition);
        if (sqType != null)
        {
            return sqType.ruleObjectContains == platformSolid;
        }
        return false;
    }


    /// <summary>
    /// Retourn true si le block a été trouvé et le type by square
    /// </summary>
    private bool CreateSquareTypeFromPosition(IntPosition position, bool isRequired = false)
    {
        // Finds the column by dividing the relative x by the standard column width, which every
        // column except the last shares.
        int relativeXpos = position.xPosition - (floor.startX - 1); //-1 pour commencer a 0

        int indexSuperBlockInLineX = widthSuperblockInSquare > 0 ? relativeXpos / widthSuperblockInSquare : 0;
        // The row is y / 6, because each superblock is 6 squares tall. column * nbrSuperBlocksY +
        // row matches the order in which CalculateSuperBlockAndBlock filled superBlocks.
        int indexSuperBlockInLineY = position.yPosition / HEIGHT_SUPERBLOCK_INSQUARE;
        int indexChoosenSuperBlock = (indexSuperBlockInLineX * nbrSuperBlocksY) + indexSuperBlockInLineY;

        if (indexChoosenSuperBlock >= 0 && superBlocks.Count > indexChoosenSuperBlock)
        {
            SuperBlock choosenSuperBlocks = superBlocks[indexChoosenSuperBlock];

            // Inside the superblock, the x offset / 3 gives the block column and the y offset / 3
            // gives the block row. For example, offset (7, 4) with nbrBlocksY 2 gives column 2 and
            // row 1, so index 2 * 2 + 1 = 5.
            int superBlockPositionX = position.xPosition - choosenSuperBlocks.positionFloorSB.xPosition;
            int blockInSuperBlockX = superBlockPositionX / WIDTH_SUPERBLOCK_INBLOCK;
            int superBlockPositionY = position.yPosition - choosenSuperBlocks.positionFloorSB.yPosition;
            int blockInSuperBlockY = superBlockPositionY / (HEIGHT_SUPERBLOCK_INSQUARE / NBR_HEIGHT_SUPERBLOCK);
            int indexChoosenBlock = (blockInSuperBlockX * choosenSuperBlocks.nbrBlocksY) + blockInSuperBlockY;

            // Positions outside the grid return false; errors are logged only when isRequired is
            // set.
            if (choosenSuperBlocks.blocks.Count > 0 && indexChoosenBlock >= 0 && choosenSuperBlocks.blocks.Count > indexChoosenBlock)
            {
                Block choosenBlock = choosenSuperBlocks.blocks[indexChoosenBlock];
                return CreateSquareTypeFromPosition(position, ref choosenSuperBlocks, ref choosenBlock);
            }
            else
            {
                if(isRequired)
                {

                    Debug.LogError("ERROR CHOOSEN GO choosenSuperBlocks : " + choosenSuperBlocks.positionFloorSB.keyPosition,  floor.Plaforms.GetSquarePlatform(choosenSuperBlocks.positionFloorSB.keyPosition));
                    Debug.LogError("[Block] ERROR CHOOSEN PLACE IMPOSSIBLE : origin " + position.keyPosition, floor.Plaforms.GetSquarePlatform(position.keyPosition));
                }
            }
        }
        else
        {
            if(isRequired)
            {
                Debug.LogError("[SuperBlock] ERROR CHOOSEN PLACE IMPOSSIBLE : origin " + position.keyPosition);
            }
        }
        return false;
    }

    private bool CreateSquareTypeFromPosition(IntPosition position, ref SuperBlock choosenSuperBlocks, ref Block choosenBlock)
    {
        // The block confirms that the key is one of its places; -1 means it is not, so a
        // mis-mapped square yields false instead of wrong data.
        int indexChoosenPlaceInBlock = choosenBlock.GetIndexPlace(position.keyPosition);
        
        if (indexChoosenPlaceInBlock != -1)
        {
            AddRefSquareType(position, ref choosenSuperBlocks, ref choosenBlock, indexChoosenPlaceInBlock);
            return true;
        }
        return false;
    }


    private void AddRefSquareType(IntPosition position, ref SuperBlock choosenSuperBlocks, ref Block choosenBlock, int indexPlace)
    {
        // An existing entry is kept; a new one links the superblock, block, place index, position
        // and the floor's platform square object.
        if (!dicoSquareType.ContainsKey(position.keyPosition))
        {
            SquareType sqType = new SquareType();

            sqType.superBlock = choosenSuperBlocks;
            sqType.block = choosenBlock;
            sqType.indexPosBlock = indexPlace;
            sqType.position = position;

            sqType.originSquare = floor.Plaforms.GetSquarePlatform(position.keyPosition);

            dicoSquareType.Add(position.keyPosition, sqType);
            
        }
    }

    public bool ThereIsAccessBaseZone()
    {
        // True only after RepartitionPowerKeyByLine has built at least one line.
        return dicoBaseZoneByYSB != null && dicoBaseZoneByYSB.Count > 0;
    }

    public Dictionary<int, BaseZone> GetAccessBaseZone()
    {
        // Returns the same dictionary instance rather than a copy, and it is null before
        // repartition.
        return dicoBaseZoneByYSB;
    }

    public BaseZone GetCorrespondingBaseZoneFromYFloor(int yPositionEnemy)
    {
        // Scans the zones in the dictionary's enumeration order and stops at the first zone whose
        // floor Y is above the given y. It returns the zone seen before that, or null if the first
        // zone is already above. It throws NullReferenceException before repartition.
        BaseZone baseZoneToReturn = null;
        foreach (int key in dicoBaseZoneByYSB.Keys)
        {
            if(yPositionEnemy < dicoBaseZoneByYSB[key].GetIndexYFloor())
            {
                return baseZoneToReturn;
            }
            baseZoneToReturn = dicoBaseZoneByYSB[key];
        }
        return baseZoneToReturn;
    }

    public IntPosition ChoosePositionFromIndexSB(int indexSB, RuleObject ruleObject)
    {
        // Picks a block by weight in the given superblock, then a place in it. A found place gets
        // its SquareType cached. If the block has no place, the superblock is marked as chosen for
        // this rule, pending updates are flushed, and null is returned.
        SuperBlock superBlocks = this.superBlocks[indexSB];
        Block block = ChooseBlock(ruleObject, indexSB);
        
        IntPosition positionToSerach = block.GetRandomPlace(ruleObject);
        if(positionToSerach != null)
        {
            CreateSquareTypeFromPosition(positionToSerach, ref superBlocks, ref block);
        }
        else
        {
            if (!superblockAlreadyChoosen[ruleObject].Contains(superBlocks))
            {
                superblockAlreadyChoosen[ruleObject].Add(superBlocks);
            }
            UpdateDataSuperBlocks();
            
        }
        return positionToSerach;
    }


    /// <summary>
    /// Retourne la liste des position des squares de position
    /// </summary>
    public List<int> ProcessPowerKeyReparition(int nbrToGenerate)
    {
        int initNbrToGenerate = nbrToGenerate;

        if(nbrToGenerate > superBlocks.Count)
        {
            Debug.LogWarning("Need More SuperBlock ! nbrToGenerate : " + nbrToGenerate + " superBlocks.Count : " + superBlocks.Count);
        }

        int nbrBlockForLinkAccess = floor.Level.CurrentRuleLevel.nbrUpSBY;
        // Must come before the loop: it creates dicoBaseZoneByYSB with a key count per line, with
        // lines nbrUpSBY rows apart, and already locks the chosen access blocks.
        RepartitionPowerKeyByLine(nbrToGenerate, nbrBlockForLinkAccess);


        // Border locks come after the access blocks are picked and before the candidate lists are
        // built, so they can remove candidates.
        LockBorderFloor();
        
        List<int> listRemovedFutur = new List<int>();
        int lastKey = 0;
        bool nextLineNeedLockWhenChoose = floor.Level.CurrentRuleLevel.lockUpSBWhenIsChoosen;
        foreach (int key in dicoBaseZoneByYSB.Keys)
        {
            // The candidates are the superblocks of that row still unlocked for EnemySol;
            // listRemovedFutur holds candidates set aside and is emptied for each line.
            List<int> listIndexPossiblePW_KEY = GetListLineSuperBlockChoose(key, nbrBlockForLinkAccess);
            listRemovedFutur.Clear();
            if (key > 0)
            {
                if (nextLineNeedLockWhenChoose)
                {
                    LockUpWhenChoose(key, lastKey, ref listIndexPossiblePW_KEY, ref listRemovedFutur);
                }
            }

            int nbrLinePowerKey = dicoBaseZoneByYSB[key].GetNbrPowerKey();
            for (int i = 0; i < nbrLinePowerKey; i++)
            {
                // Free candidates are used first. When they run out, set-aside ones are taken, so
                // a short row can still receive all of its keys.
                if (listIndexPossiblePW_KEY.Count > 0)
                {
                    ChooseSBInLineInSBNotLocked(key, ref listIndexPossiblePW_KEY, ref listRemovedFutur);
                }
                else
                {
                    ChooseSBInLineInSBLocked(key, ref listRemovedFutur);
                }
            }
            lastKey = key;
        }

        // Collects the superblock indices holding a key, line by line; these are indices into
        // superBlocks.
        List<int> listPos = new List<int>();
        foreach (int keysdicoBaseZoneByYSB in dicoBaseZoneByYSB.Keys)
        {
            foreach (int choosenSB in dicoBaseZoneByYSB[keysdicoBaseZoneByYSB].GetIndexSBWithPowerKey())
            {
                listPos.Add(choosenSB);
            }
        }
        // Locking changed the unlocked counts, so the rounds for EnemySol and PlatformSolid
        // restart against the new counts.
        CleanCurrentGenVarSuperBlock(RuleObject.EnemySol);
        CleanCurrentGenVarSuperBlock(RuleObject.PlatformSolid);

        if (listPos.Count != initNbrToGenerate)
        {
            Debug.LogWarning("Need More Choose => listPos.Count : " + listPos.Count + " nbrToGenerate " + nbrToGenerate);
        }
        return listPos;
    }

    private void RepartitionPowerKeyByLine(int nbrToGenerate, int toAddYBetweenLinePowerKey)
    {
        // Worked trace: 5 keys, 2 per line, 4 rows, spacing 2. Row 0 takes 2 (3 left) and row 2
        // takes 2 (1 left), and then indexY 4 ends the loop. The leftover pass then gives row 0 a
        // third key, and the totals before each line are 0 and 3.
        int initNbrInput = nbrToGenerate;
        int localNbrPowerKeyBYLine = floor.Level.CurrentRuleLevel.nbrPowerKeyBYLine;
        // Drawn once, so every line above row 0 gets the same number of access blocks.
        int minNbrAcessBadeZone = RandomToolUtil.GenBetweenTwoValueInt(floor.Level.CurrentRuleLevel.minNbrAcessBadeZone, floor.Level.CurrentRuleLevel.maxNbrAcessBadeZone);
        
        if(localNbrPowerKeyBYLine * nbrSuperBlocksY < nbrToGenerate)
        {
            Debug.LogWarning("Need more PW Key in line : " + localNbrPowerKeyBYLine + " nbrToGenerate : " + nbrToGenerate);
        }
        if (localNbrPowerKeyBYLine > NBR_SUPERBLOCK_HORIZONTAL)
        {
            Debug.LogWarning("Need Less PW Key in line : " + localNbrPowerKeyBYLine + " NBR_SUPERBLOCK_HORIZONTAL : " + NBR_SUPERBLOCK_HORIZONTAL);
        }
        int indexY = 0;
        int totalGenerate = 0;

        dicoBaseZoneByYSB = new Dictionary<int, BaseZone>();

        // Stops when the keys or the rows run out; the spacing must be at least 1 for indexY to
        // advance.
        while (nbrToGenerate > 0 && indexY < nbrSuperBlocksY)
        {
            int localNbrPowerKeyBYLine_C = localNbrPowerKeyBYLine;

            // The last line may take fewer keys than the per-line setting.
            if (nbrToGenerate < localNbrPowerKeyBYLine_C)
            {
                localNbrPowerKeyBYLine_C = nbrToGenerate;
            }

            nbrToGenerate -= localNbrPowerKeyBYLine_C;
            totalGenerate += localNbrPowerKeyBYLine_C;
            dicoBaseZoneByYSB.Add(indexY, new BaseZone(localNbrPowerKeyBYLine_C));

            // 1 SB = 2 Block of hauteur
            if (superBlocks[indexY].nbrBlocksY < 2)
            {
                Debug.LogWarning("Power Key - Superblocks Choosen have only one Block in Y : " + indexY);
            }
            if (toAddYBetweenLinePowerKey > 1 && indexY + toAddYBetweenLinePowerKey > nbrSuperBlocksY)
            {
                Debug.LogError("Power Key - Espace au dessus du Superblocks Choosen est inferieur à la place voulu : space voulu  " + toAddYBetweenLinePowerKey + " space " + (nbrSuperBlocksY - (indexY + 1)));
            }
            indexY += toAddYBetweenLinePowerKey;

        }
        // Hands out the remaining keys one per line starting from the first line, and wraps back
        // to the start (i = -1, then i++ gives 0).
        if (totalGenerate < initNbrInput)
        {
            List<int> localKey = dicoBaseZoneByYSB.Keys.ToList();
            int i = 0;
            while (totalGenerate < initNbrInput)
            {
                if (i < localKey.Count)
                {
                    totalGenerate++;
                    dicoBaseZoneByYSB[localKey[i]].AddNbrPowerKey(1);
                }
                else
                {
                    i = -1;
                }
                i++;
            }
            
        }
        
        int totalBefore = 0;

        // Each zone gets the number of keys in the lines before it and the floor Y of its row;
        // lines above row 0 also get access blocks.
        foreach (int key in dicoBaseZoneByYSB.Keys)
        {
            dicoBaseZoneByYSB[key].SetTotalPowerKey(totalBefore);
            dicoBaseZoneByYSB[key].SetIndexYFloor(superBlocks[key].positionFloorSB.yPosition);
            if (key > 0)
            {
                List<Block> bkChoosen = GetListAccessBaseZoneChoosen(key, minNbrAcessBadeZone);
                dicoBaseZoneByYSB[key].SetAccessZoneBlock(bkChoosen);
                
            }
            totalBefore += dicoBaseZoneByYSB[key].GetNbrPowerKey();
        }
    }

    /// <summary>
    /// GetListAccessBaseZoneChoosen dans un SuperBlocks choosen List of Block if !superBlocks[0].IsLock(RuleObject.EnemySol)
    /// </summary>
    private List<Block> GetListAccessBaseZoneChoosen(int key, int nbrAccessBaseZone)
    {
        List<Block> listFirstLineBlocks = new List<Block>();
        int indexChoosen = key;
        while(indexChoosen < superBlocks.Count)
        {
            if (superBlocks.Count > indexChoosen)
            {
                if (!superBlocks[indexChoosen].IsLock(RuleObject.EnemySol))
                {
                    listFirstLineBlocks.AddRange(superBlocks[indexChoosen].GetLineBlock(0, RuleObject.PlatformOneWay));
                }
            }
            else
            {
                Debug.LogError("Index superblocks n'existe pas");
            }
            indexChoosen += nbrSuperBlocksY;
        }
        //ReajustList
        List<Block> listBlocks = new List<Block>();
        // Reorders the blocks by taking even indices from the first half, then the middle when the
        // count is odd, then every second one from the end. A count of 7 gives [0, 2, 3, 6, 4],
        // and a count of 6 gives [0, 2, 5].
        if (listFirstLineBlocks.Count > 0)
        {
            int startChooseOldparCent = listFirstLineBlocks.Count / 2;
            for (int i = 0; i < startChooseOldparCent; i += 2)
            {
                listBlocks.Add(listFirstLineBlocks[i]);
            }
            if (listFirstLineBlocks.Count % 2 != 0)
            {
                listBlocks.Add(listFirstLineBlocks[startChooseOldparCent]);
            }
            for (int i = listFirstLineBlocks.Count - 1; i > startChooseOldparCent; i -= 2)
            {
                listBlocks.Add(listFirstLineBlocks[i]);
            }

            listFirstLineBlocks.Clear();
            // Draws without replacement until the wanted count is reached or no candidates remain.
            // Each drawn block is locked for five rules, and listFirstLineBlocks is reused for the
            // result after clearing.
            while (nbrAccessBaseZone > 0 && listBlocks.Count > 0)
            {
                int indexCh = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listBlocks.Count);
                Block choosenBlocks = listBlocks[indexCh];

                listFirstLineBlocks.Add(choosenBlocks);

                //LOCK le block choosen de la ligne 0
                choosenBlocks.SetLock(RuleObject.EnemySol, true);
                choosenBlocks.SetLock(RuleObject.EnemyAir, true);
                choosenBlocks.SetLock(RuleObject.PlatformOneWay, true);
                choosenBlocks.SetLock(RuleObject.PlatformSolid, true);
                choosenBlocks.SetLock(RuleObject.PlatformMove, true);

                listBlocks.RemoveAt(indexCh);
                nbrAccessBaseZone--;
            }
        }
        else
        {
            Debug.LogError("GetListAccessBaseZoneChoosen - No Block Available");
        }
        return listFirstLineBlocks;
    }

    private void LockBorderFloor()
    {
        // Each of the six settings applies only when it is positive: EnemySol uses the first three
        // and EnemyAir the last three.
        if (floor.Level.CurrentRuleLevel.nbrLockLineSquareAroundEntrance > 0)
        {
            LockBorderFloorEntrance(floor.Level.CurrentRuleLevel.nbrLockLineSquareAroundEntrance, RuleObject.EnemySol);
        }
        if (floor.Level.CurrentRuleLevel.nbrLockLineSideFloor > 0)
        {
            LockBorderFloorSide(floor.Level.CurrentRuleLevel.nbrLockLineSideFloor, RuleObject.EnemySol);
        }
        if (floor.Level.CurrentRuleLevel.nbrLockLineTopFloor > 0)
        {
            LockBorderFloorTop(floor.Level.CurrentRuleLevel.nbrLockLineTopFloor, RuleObject.EnemySol);
        }
        if (floor.Level.CurrentRuleLevel.nbrFlyLockLineSquareAroundEntrance > 0)
        {
            LockBorderFloorEntrance(floor.Level.CurrentRuleLevel.nbrFlyLockLineSquareAroundEntrance, RuleObject.EnemyAir);
        }
        if (floor.Level.CurrentRuleLevel.nbrFlyLockLineSideFloor > 0)
        {
            LockBorderFloorSide(floor.Level.CurrentRuleLevel.nbrFlyLockLineSideFloor, RuleObject.EnemyAir);
        }
        if (floor.Level.CurrentRuleLevel.nbrFlyLockLineTopFloor > 0)
        {
            LockBorderFloorTop(floor.Level.CurrentRuleLevel.nbrFlyLockLineTopFloor, RuleObject.EnemyAir);
        }
    }

    /// <summary>
    /// on Lock une colonne 
    /// </summary>
    private void LockBorderFloorEntrance(int nbrLock, RuleObject typeObject)
    {
        // For nbrLock 2 and entranceX 10, columns 8 and 12 and then 7 and 13 are cleared for rows
        // 0 to 3, and rows 3 and 4 are cleared from 7 to 13.
        for (int j = 0; j < nbrLock; j++)
        {
            InvalidateZone(floor.entranceX - 2 - j, floor.entranceX - 2 - j, 0, 3, typeObject);
            InvalidateZone(floor.entranceX + 2 + j, floor.entranceX + 2 + j, 0, 3, typeObject);
            InvalidateZone(floor.entranceX - 1 - nbrLock, floor.entranceX + 1 + nbrLock, 3 + j, 3 + j, typeObject);
            InvalidateZone(floor.entranceX - 1 - nbrLock, floor.entranceX + 1 + nbrLock, 3 + j, 3 + j, typeObject);
        }
    }

    private void LockBorderFloorSide(int nbrLock, RuleObject typeObject)
    {
        // Moves inward from each side, with endX - 1 as the rightmost column, as in
        // InvalidateAllZones.
        for (int j = 0; j < nbrLock; j++)
        {
            InvalidateZone(floor.startX + j, floor.startX + j, 0, floor.HeightFloor, typeObject);
            InvalidateZone(floor.endX - 1 - j, floor.endX - 1 - j, 0, floor.HeightFloor, typeObject);
        }
    }
    private void LockBorderFloorTop(int nbrLock, RuleObject typeObject)
    {
        // Moves downward from HeightFloor one row per step, across startX to endX - 1.
        for (int j = 0; j < nbrLock; j++)
        {
            InvalidateZone(floor.startX, floor.endX - 1, floor.HeightFloor - j, floor.HeightFloor - j, typeObject);
        }
    }



    /// <summary>
    /// return ProcessSBPosFromL
    /// </summary>
    private List<int> GetListLineSuperBlockChoose(int currentYIndex, int lockUp)
    {
        List<int> listIndexLine = new List<int>();
        int indexChoosen = currentYIndex;
        // Steps across the row by nbrSuperBlocksY and applies locks to every superblock in it.
        // Only superblocks still unlocked for EnemySol after those locks are returned, so the
        // locks can empty the list, which is logged.
        while (indexChoosen < superBlocks.Count)
        {
            if (superBlocks.Count > indexChoosen)
            {
                //Toutes les top SuperBlock ou il y a des PW KEy sont lock pour RuleObject.EnemyAir
                superBlocks[indexChoosen].LockLineSquare(1, 0, RuleObject.EnemyAir);

                //Toutes les top SuperBlock ou I y a des PW KEY sont lock 1box en haut
                superBlocks[indexChoosen].LockLineSquare(1, 1, RuleObject.EnemySol); //pour pas qu'il poop devant SOL
                superBlocks[indexChoosen].LockLineSquare(1, 2, RuleObject.EnemySol); //pour pas qu'il poop devant SOL
                superBlocks[indexChoosen].LockLineBlock(1, RuleObject.PlatformSolid);
                superBlocks[indexChoosen].LockLineBlock(1, RuleObject.PlatformOneWay);

                superBlocks[indexChoosen].LockLineBlock(0, RuleObject.Loot);        // on veut pas loot en bas aussi
                superBlocks[indexChoosen].LockLineBlock(0, RuleObject.EnemyAir);

                //Locked si necessaire
                LockAddedUpBlock(indexChoosen, lockUp);

                if (!superBlocks[indexChoosen].IsLock(RuleObject.EnemySol))
                {
                    listIndexLine.Add(indexChoosen);
                }
            }
            else
            {
                Debug.LogError("Index superblocks n'existe pas");
            }
            indexChoosen += nbrSuperBlocksY; //ajoute les SB sur le même axe
        }
        if (listIndexLine.Count == 0)
        {
            Debug.LogError("GetListLineSuperBlockChoose - No SuperBlock Availble");
        }
        return listIndexLine;
    }

    private void LockAddedUpBlock(int originLineIndex, int lockUp)
    {
        if (lockUp > 1)
        {
            for (int j = 1; j < lockUp; j++)
            {
                int indexChooseLine = j + originLineIndex;
                if (superBlocks.Count > indexChooseLine)
                {
                    superBlocks[indexChooseLine].LockLineBlock(0, RuleObject.EnemySol);
                    superBlocks[indexChooseLine].LockLineBlock(0, RuleObject.PlatformSolid);
                    superBlocks[indexChooseLine].LockLineBlock(0, RuleObject.PlatformOneWay);
                    superBlocks[indexChooseLine].LockLineBlock(0, RuleObject.PlatformMove);

                    // passe le permier pas en goomba
                    if (j == 1) // pour goomba monte dessus
                    {
                        superBlocks[indexChooseLine].LockLineSquare(0, 1, RuleObject.EnemyAir);
                        superBlocks[indexChooseLine].LockLineSquare(0, 2, RuleObject.EnemyAir);
                    }
                    else
                    {
                        superBlocks[indexChooseLine].LockLineBlock(0, RuleObject.EnemyAir);
                    }

                    superBlocks[indexChooseLine].LockLineBlock(1, RuleObject.EnemySol);
                    superBlocks[indexChooseLine].LockLineBlock(1, RuleObject.EnemyAir);
                    superBlocks[indexChooseLine].LockLineBlock(1, RuleObject.PlatformSolid);
                    superBlocks[indexChooseLine].LockLineBlock(1, RuleObject.PlatformOneWay);
                    superBlocks[indexChooseLine].LockLineBlock(1, RuleObject.PlatformMove);
                    // recuperer le loot aussi en dernier (logiquement inatignable)

                    if (j == lockUp - 1)
                        superBlocks[indexChooseLine].LockLineBlock(1, RuleObject.Loot, true);
                }
            }
        }
    }

    private void LockUpWhenChoose(int key, int previousKey, ref List<int> listIndexToChoose, ref List<int> indexSBLocked)
    {
        // Thanks to the column-by-column indexing, adding the row difference to a previous key
        // superblock lands in the same column on this row. For example, with 4 rows, index 8 on
        // row 0 plus diff 2 gives 10, column 2 on row 2; that superblock moves from the candidates
        // to the set-aside list.
        int diff = key - previousKey;
        if (dicoBaseZoneByYSB.ContainsKey(previousKey))
        {
            foreach (int indexPowerKeyInSB in dicoBaseZoneByYSB[previousKey].GetIndexSBWithPowerKey())
            {
                int indexLock = indexPowerKeyInSB + diff;
                if (listIndexToChoose.Contains(indexLock))
                {
                    indexSBLocked.Add(indexLock);
                    listIndexToChoose.Remove(indexLock);
                }
                else
                {
                    // Logged when that superblock is no longer a candidate, for example because it
                    // was locked for EnemySol or already set aside.
                    Debug.LogError("Current list SB Not Contains index : " + indexLock + " diff : " + diff);
                }
            }
        }
    }

    private void ChooseSBInLineInSBNotLocked(int key, ref List<int> listIndexToChoose, ref List<int> indexSBLocked)
    {
        // Removes a random candidate and records it. Its left and right neighbours (index ±
        // nbrSuperBlocksY) are set aside, which spreads keys along the line. For example, with 4
        // rows, picking 6 sets aside 2 and 10.
        int indexChoose = RandomToolUtil.GenBetweenTwoValueIntExclude(0, listIndexToChoose.Count);
        int indexChoosenInLine = listIndexToChoose[indexChoose];
        listIndexToChoose.RemoveAt(indexChoose);

        if (!dicoBaseZoneByYSB[key].IsContainsSBWithPowerKey(indexChoosenInLine))
        {
            dicoBaseZoneByYSB[key].AddIndexSuperBlock(indexChoosenInLine);

            int lockHigh = indexChoosenInLine - nbrSuperBlocksY;
            if (listIndexToChoose.Contains(lockHigh))
            {
                listIndexToChoose.Remove(lockHigh);
                indexSBLocked.Add(lockHigh);
            }
            lockHigh = indexChoosenInLine + nbrSuperBlocksY;
            if (listIndexToChoose.Contains(lockHigh))
            {
                listIndexToChoose.Remove(lockHigh);
                indexSBLocked.Add(lockHigh);
            }
        }
        else
        {
            Debug.LogError("Already contain : " + indexSBLocked);
        }
    }

    private void ChooseSBInLineInSBLocked(int key, ref List<int> indexSBLocked)
    {
        // Fallback for when no free candidate remains; a key picked from the set-aside list is not
        // spread to its neighbours.
        if (indexSBLocked.Count > 0)
        {
            int indexChoosenLocked = RandomToolUtil.GenBetweenTwoValueIntExclude(0, indexSBLocked.Count);
            int indexChoosenIndexSB = indexSBLocked[indexChoosenLocked];
            indexSBLocked.RemoveAt(indexChoosenLocked);
            if (!dicoBaseZoneByYSB[key].IsContainsSBWithPowerKey(indexChoosenIndexSB))
            {
                dicoBaseZoneByYSB[key].AddIndexSuperBlock(indexChoosenIndexSB);
            }
            else
            {
                Debug.LogError("Already contain : " + indexSBLocked);
            }
        }
        else
        {
            Debug.LogError("No Enough SB in line : " + key);
        }
    }

    /// <summary>
    /// Super Block That have power Key spawn
    /// </summary>
    public void DebugDisplay()
    {

        // Draws a coverage map, green where a square maps to a block and red elsewhere. It calls
        // GetOrCreateSquareType, so it fills the cache as a side effect.
        if (Logger.CanDebugLogGenerationGo(DebugLogGo.SuperBlockKey))
        {
            for (int i = floor.startX; i < floor.endX; i++)
            {
                for (int j = 0; j < floor.HeightFloor; j++)
                {
                    IntPosition position = IntPosition.GetIntPositionFromPosition(i, j);
                    SquareType type = GetOrCreateSquareType(position);
                    if (type != null)
                    {
                        Logger.DisplayDebugColorSquare(DebugLogGo.SuperBlockKey, floor, position, Color.green, 1f, 1f, "", 1f, 10, "DebugView", false);
                    }
                    else
                    {
                        Logger.DisplayDebugColorSquare(DebugLogGo.SuperBlockKey, floor, position, Color.red, 1f, 1f, "", 1f, 10, "DebugView", false);

                    }
                }
            }
        }

        // Per-superblock debug output runs when any of the listed flags is enabled.
        if (Logger.CanDebugLogGenerationGo(new DebugLogGo[] { DebugLogGo.SuperBlock, DebugLogGo.BlockEnemy, DebugLogGo.BlockEnemyAir, DebugLogGo.BlockPlatform, DebugLogGo.BlockPlatformOneWay, DebugLogGo.BlockPlatformMove, DebugLogGo.BlockLoot}))
        {
            foreach (SuperBlock superBlk in superBlocks)
            {
                
                superBlk.DebugDisplay(floor);
            }
        }
        
    }
}
