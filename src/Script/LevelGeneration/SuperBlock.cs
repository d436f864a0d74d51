/*
 * Builds one rectangular group of level-generation blocks and keeps per-rule totals over them, so
 * placing enemies, platforms and loot can be weighted and locked at group level. The constructor
 * lays out Block objects column by column and records the group's size in squares. It then seeds
 * each rule's allowed-place count from its blocks. After that, callers change blocks by locking
 * rows, adjusting weights or changing allowances, and UpdateSuperBlocks recomputes the summed
 * weight before re-evaluating the lock, because the lock test reads that weight. Debug drawing
 * colours the blocks in a checkerboard and marks the group red or green by lock state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SuperBlock : AbstractBlock
{
    /// <summary>
    /// Block-grid column and row of the group's bottom-left block; positions in squares are derived
    /// from them.
    /// </summary>
    public int indexX;
    public int indexY;

    /// <summary>
    /// Width and height of the group in squares, filled by the constructor and added to the floor
    /// position in GetTopRightFloorPosition.
    /// </summary>
    private int widthSBInSquare = 0;
    private int heightSBInSquare = 0;

    public IntPosition positionFloorSB;

    /// <summary>
    /// Rows per column; since blocks are stored column by column, this is the stride between blocks
    /// of the same row.
    /// </summary>
    public int nbrBlocksY;
    
    /// <summary>
    /// Filled column-major: for 3 columns of 2 rows, indices 0 and 1 are the first column, 2 and 3
    /// the second, 4 and 5 the third.
    /// </summary>
    public List<Block> blocks=new List<Block>();

    /// <summary>
    /// Scales the summed weight in CalculateWeight; with 1 the group weight is the plain sum of
    /// unlocked block weights.
    /// </summary>
    public float MULT_WEIGHT = 1f;

    /// <summary>
    /// Each column has 2 rows, or heightSuperBlocks when this is the top group; only the top row of
    /// a top group takes the given height, and every other row is 3 squares high.
    /// </summary>
    public SuperBlock(int startIndexX, int startIndexY, int nbrDeBlocksLargeur
        ,int indexEntrance=-1
        , int indexExit = -1
        , bool isLastTopSuperBlocks = false
        , int heightSuperBlocks = 2
        , int height = 3
        , bool isLastLeftSuperBlocks=false
        , bool isLastRightSuperBlocks = false
        , int indexOneWayExit = 0)
    {
        this.indexX = startIndexX;
        this.indexY = startIndexY;
        // Floor position in squares: x scales indexX by the squares per block, while y scales
        // indexY by a fixed 6.
        this.positionFloorSB = IntPosition.GetIntPositionFromPosition(indexX * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL, 
            indexY * 6);    
        Logger.DebugLogGeneration(PhaseGeneration.CalculateData_BlockModelData, "New supreblock : index X : " + startIndexX + " index Y : " + startIndexY + " de largeur : " + nbrDeBlocksLargeur);
        widthSBInSquare = 0;
        bool isExit = false;
        bool drawQuad = false;
        // One pass per column; the inner loop then adds that column's blocks from bottom to top.
        for (int i = startIndexX; i < startIndexX+nbrDeBlocksLargeur; i++) {
            isExit = false;
            drawQuad=false;
            bool isLastLeft = false;
            bool isLastRight = false;
            //exit
            if (indexExit!=-1 && i==indexExit) {
                drawQuad = true;
                isExit = true;
            }

            if (isLastLeftSuperBlocks && i == startIndexX)
            {
                isLastLeft = true;
            }

            // The rightmost column of the rightmost group counts one square fewer, so with a
            // per-block width of W and 3 columns the width is 3W-1.
            if (isLastRightSuperBlocks && i == startIndexX + nbrDeBlocksLargeur - 1)
            {
                isLastRight = true;
                widthSBInSquare += (LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL -1);
            }
            else
            { 
                widthSBInSquare += LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL;
            }

            int nbrNormalBlocksY = startIndexY + 2;//2 because super block height is 2 blocs without specifc height

            if (isLastTopSuperBlocks)
            {
                nbrNormalBlocksY = startIndexY + heightSuperBlocks;
            }
            int floorBlocIndex = 0;
            // Reset for each column, so after the loop it holds the last column's height; every
            // column has the same rows and heights, so that value holds for the whole group.
            heightSBInSquare = 0;
            for (int j = startIndexY; j < nbrNormalBlocksY; j++)
            {
                if (drawQuad) {
                    // Only in the exit column: a row is flagged exit when indexOneWayExit is at or
                    // below the floor y plus 3 squares per row, counted from one row below the
                    // start. With a floor y of Y the first row tests Y+3 and the second Y+6, so
                    // once a row qualifies every higher row does too.
                    if (indexOneWayExit <= positionFloorSB.yPosition + (3 * (j - (startIndexY - 1))))
                    {
                        isExit = true;
                    }
                    else
                    {
                        isExit = false;
                    }
                }

                bool isLastBlock = false;
                int heightBlock = 3;
                bool isExitBlock=isExit;
                // The entrance test compares the absolute row j with 0, so it can only flag a
                // block in a group that starts at row 0.
                if (indexEntrance!=-1 && i == indexEntrance && j == 0) {
                    isExitBlock = true;
                }

                if (isLastTopSuperBlocks && j == nbrNormalBlocksY - 1)
                {
                    heightBlock = height;
                    isLastBlock = true;
                }
                heightSBInSquare += heightBlock;
                
                // floorBlocIndex restarts at 0 in each column, so it gives the row within this
                // group rather than within the level.
                blocks.Add(new Block(i, floorBlocIndex, startIndexY, isExitBlock, heightBlock, isLastLeft, isLastRight, isLastBlock, 1f));
                floorBlocIndex++;
            }
        }
        // Must match the row count used in the loop, because every row-based method steps through
        // blocks by this value.
        nbrBlocksY = isLastTopSuperBlocks ? heightSuperBlocks : 2;

        // Seeds allowances for all six rules; each call unlocks the rule first, so the lock is
        // rebuilt from the new totals.
        InitNbrPlaceAtStart(RuleObject.EnemySol);
        InitNbrPlaceAtStart(RuleObject.EnemyAir);
        InitNbrPlaceAtStart(RuleObject.PlatformSolid);
        InitNbrPlaceAtStart(RuleObject.PlatformOneWay);
        InitNbrPlaceAtStart(RuleObject.PlatformMove);
        InitNbrPlaceAtStart(RuleObject.Loot);
    }
    /// <summary>
    /// Sums the allowed places of every block for the rule, stores that as the group's allowance,
    /// then recomputes weight and lock. With no blocks the allowance is 0 and the group ends
    /// locked.
    /// </summary>
    public void InitNbrPlaceAtStart(RuleObject ruleObject) {
        
        SetLock(ruleObject,false);
        int nbrPlacesAvailable = 0;
        int nbrTotalPlace = 0;
        foreach (Block block in blocks) {

            nbrTotalPlace += block.GetNbrTotalPlace(ruleObject);
            nbrPlacesAvailable += block.GetNbrPlacesAllow(ruleObject);
        }
        SetNbrPlaceAllow(ruleObject, nbrPlacesAvailable, false);
        UpdateSuperBlocks(ruleObject);
    }

    /// <summary>
    /// Both indices are scaled by the horizontal squares per block, unlike the y of
    /// positionFloorSB.
    /// </summary>
    public Vector2 GetFloorPosition() {
        Vector2 pos = new Vector2(indexX * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL, indexY * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL);
        return pos;
    }

    /// <summary>
    /// Uses the same base as GetFloorPosition, plus the group's width and height in squares.
    /// </summary>
    public Vector2 GetTopRightFloorPosition()
    {
        Vector2 pos = new Vector2(indexX * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL, indexY * LevelConstant.LEVEL_NBR_SQUARE_BY_BLOC_HORIZONTAL);
        pos.x += widthSBInSquare;
        pos.y += heightSBInSquare;
        return pos;
    }

    /// <summary>
    /// Order matters: UpdateLock reads the weight stored by CalculateWeight, so swapping the calls
    /// would test the previous weight.
    /// </summary>
    public void UpdateSuperBlocks(RuleObject ruleObject) {
        CalculateWeight(ruleObject);
        UpdateLock(ruleObject);
    }

    public void UpdateNbrPlaceAllowRule(RuleObject ruleObject, int addValue) {
        //if add 1, add 1 to blocks then add 1 to super block and recursivly update lock on super block
        bool canIncrease = UpdateNbrPlaceAllow(ruleObject, addValue);
        // Linked rules get the same addValue, but through UpdateNbrPlaceAllow directly, so their
        // own links are not followed from here; EnemyAir has no linked rule.
        if (canIncrease) {
            switch (ruleObject) {
                case RuleObject.EnemySol:
                    UpdateNbrPlaceAllow(RuleObject.PlatformSolid, addValue);
                    break;
                case RuleObject.PlatformSolid:
                    UpdateNbrPlaceAllow(RuleObject.PlatformOneWay, addValue);
                    UpdateNbrPlaceAllow(RuleObject.EnemySol, addValue);
                    UpdateNbrPlaceAllow(RuleObject.Loot, addValue);
                    break;

                case RuleObject.PlatformOneWay:
                    UpdateNbrPlaceAllow(RuleObject.PlatformMove, addValue);
                    UpdateNbrPlaceAllow(RuleObject.PlatformSolid, addValue);
                    break;
                case RuleObject.PlatformMove:
                    UpdateNbrPlaceAllow(RuleObject.PlatformOneWay, addValue);
                    UpdateNbrPlaceAllow(RuleObject.PlatformSolid, addValue);
                    break;
                case RuleObject.Loot:
                    UpdateNbrPlaceAllow(RuleObject.PlatformSolid, addValue);
                    break;
            }
        }
    }

    /// <summary>
    /// Locked blocks are skipped: unlocked blocks weighing 2 and 3 plus one locked block give 5
    /// with MULT_WEIGHT at 1, and all blocks locked gives 0.
    /// </summary>
    public float CalculateWeight(RuleObject ruleObject) {
        float weight=0;
        foreach (Block block in blocks) {
            if (block.IsLock(ruleObject) == false)
                weight += block.GetWeight(ruleObject);
        }
        SetWeightBlock(ruleObject, weight * MULT_WEIGHT);
        return dicoWeightBlock[ruleObject];
    }
    /* return if locked */
    protected override bool UpdateLock(RuleObject ruleObject) {
        // A group already locked is left locked and false is returned; only SetLock in
        // InitNbrPlaceAtStart or ForceResetLock clears it. Otherwise it locks when the allowance
        // or the weight is not positive, or when no block is unlocked for the rule.
        if (IsLock(ruleObject) == false) {
            bool isLock = true;
            if (dicoNbrPlaceAllow[ruleObject] > 0 && dicoWeightBlock[ruleObject] > 0) {
                List<Block> lstBlock = blocks.FindAll(b => b.IsLock(ruleObject) == false);
                isLock = lstBlock.Count <= 0;
            }
            // if no block unlocked then block is blocked because we can't add any place on it
            dicoLocked[ruleObject] = isLock;
            return isLock;
        }
        return false;
    }

    /* 
     * Force reset lock, even if difficulty is reset to 0
     * option for debug
     */
    public void ForceResetLock(RuleObject ruleObject, int nbrPlaceAvailable)
    {
        // A count of zero or less changes nothing; the stored weight is not recomputed here.
        if (nbrPlaceAvailable > 0)
        {
            dicoNbrPlaceAllow[ruleObject] = nbrPlaceAvailable;
            dicoLocked[ruleObject] = false;
        }
    }

    /// <summary>
    /// Only unlocked blocks change: every one except the chosen block gains difficulty, and the
    /// chosen block is set to weight 1. The group's own weight is not recomputed here;
    /// CalculateWeight picks up the new values when next called.
    /// </summary>
    public void UpdateBlocksWeigth(RuleObject ruleObject, Block choosenBlock, float difficulty) {

        foreach (Block block in blocks) {
            if (block.IsLock(ruleObject) == false) {
                if (block != choosenBlock) {
                    block.AddWeight(ruleObject, difficulty);
                }
                else
                {
                    block.ForceWeightBlock(ruleObject, 1);
                }
            }
        }
    }

    public void DebugDisplay(Floor floor) {
        string debugString = string.Empty;
        // Each flag turns on drawing and text for one rule; with none set, no block is drawn and
        // isLocked stays true.
        bool enemyDebug = Logger.CanDebugLogGenerationGo(DebugLogGo.BlockEnemy);
        bool enemyAirDebug = Logger.CanDebugLogGenerationGo(DebugLogGo.BlockEnemyAir);
        bool platformDebug = Logger.CanDebugLogGenerationGo(DebugLogGo.BlockPlatform);
        bool platformOWDebug = Logger.CanDebugLogGenerationGo(DebugLogGo.BlockPlatformOneWay);
        bool platformMove = Logger.CanDebugLogGenerationGo(DebugLogGo.BlockPlatformMove);
        bool lootDebug = Logger.CanDebugLogGenerationGo(DebugLogGo.BlockLoot);
        bool isLocked = true;

        if (enemyDebug || enemyAirDebug || platformDebug || platformOWDebug || platformMove || lootDebug)
        {
            // top of cube floor, so draw one by one block with alternate colors
            Color whiteColor = Color.white;
            Color greyColor = Color.grey;

            // for eache floorblockIndex-X, change color
            int currentBlocIndexX=0;
            Color refFirstcolor = greyColor;
            Color currentColor = whiteColor;
            foreach (Block block in blocks)
            {
                // The colour flips on every block within a column, and each new column starts
                // opposite to the previous column's first colour, which gives a checkerboard.
                if (currentBlocIndexX != block.floorBlockIndexX)
                {
                    currentBlocIndexX = block.floorBlockIndexX;
                    Color temp = refFirstcolor == whiteColor ? greyColor : whiteColor;
                    currentColor = temp;
                    refFirstcolor = temp;
                }
                else {
                    currentColor = currentColor == whiteColor ? greyColor : whiteColor;
                }

                if (enemyDebug) {
                    block.DebugDisplay(DebugLogGo.BlockEnemy, RuleObject.EnemySol, floor, currentColor);
                }
                if (enemyAirDebug)
                {
                    block.DebugDisplay(DebugLogGo.BlockEnemyAir, RuleObject.EnemyAir, floor, currentColor);
                }
                if (platformDebug) {
                    block.DebugDisplay(DebugLogGo.BlockPlatform, RuleObject.PlatformSolid, floor, currentColor);
                }                
                if (platformOWDebug) {
                    block.DebugDisplay(DebugLogGo.BlockPlatformOneWay, RuleObject.PlatformOneWay, floor, currentColor);
                }
                if (platformMove)
                {
                    block.DebugDisplay(DebugLogGo.BlockPlatformMove, RuleObject.PlatformMove, floor, currentColor);
                }
                if (lootDebug)
                {
                    block.DebugDisplay(DebugLogGo.BlockLoot, RuleObject.Loot, floor, currentColor);
                }
            }
            // Each enabled rule overwrites isLocked, so the final value comes from the last
            // enabled rule in this order, with PlatformMove checked last.
            if (enemyDebug) {
                debugString += " WeightE :" + GetWeight(RuleObject.EnemySol);
                debugString += " PlacesAllowE :" + GetNbrPlacesAllow(RuleObject.EnemySol);
                isLocked = IsLock(RuleObject.EnemySol);
            }
            if (enemyAirDebug)
            {
                debugString += " WeightE :" + GetWeight(RuleObject.EnemyAir);
                debugString += " PlacesAllowE :" + GetNbrPlacesAllow(RuleObject.EnemyAir);
                isLocked = IsLock(RuleObject.EnemyAir);
            }
            if (platformDebug)
            {
                debugString += " WeightPl :" + GetWeight(RuleObject.PlatformSolid);
                debugString += " PlacesAllowPl :" + GetNbrPlacesAllow(RuleObject.PlatformSolid);
                isLocked = IsLock(RuleObject.PlatformSolid);
            }
            if (platformOWDebug) {
                debugString += " WeightPlOW :" + GetWeight(RuleObject.PlatformOneWay);
                debugString += " PlacesAllowPlOW :" + GetNbrPlacesAllow(RuleObject.PlatformOneWay);
                isLocked = IsLock(RuleObject.PlatformOneWay);
            }
            if (lootDebug)
            {
                debugString += " WeightPlOW :" + GetWeight(RuleObject.Loot);
                debugString += " PlacesAllowPlOW :" + GetNbrPlacesAllow(RuleObject.Loot);
                isLocked = IsLock(RuleObject.Loot);
            }
            if (platformMove)
            {
                debugString += " WeightPlOW :" + GetWeight(RuleObject.PlatformMove);
                debugString += " PlacesAllowPlOW :" + GetNbrPlacesAllow(RuleObject.PlatformMove);
                isLocked = IsLock(RuleObject.PlatformMove);
            }
        }

        // debug super block on top of platforem : draw red if the last displayed rule is locked
        if (Logger.CanDebugLogGenerationGo(DebugLogGo.SuperBlock)) {
            string text = debugString;
            string sortingLayer = text;
            // The collected text is passed as the last argument of DisplayDebugColorSquare.
            Logger.DisplayDebugColorSquare(DebugLogGo.SuperBlock, floor, positionFloorSB, isLocked ? Color.red : Color.green, 1, 1, sortingLayer);
        }
    }
    /// <summary>
    /// Because blocks are column-major, starting at the row index and stepping by nbrBlocksY visits
    /// that row in each column: with 3 columns of 2 rows, row 1 gives indices 1, 3 and 5. A row at
    /// or beyond nbrBlocksY does nothing, not even a recompute. With lockPlace, the block's places
    /// are locked too.
    /// </summary>
    public void LockLineBlock(int lineToLock, RuleObject typeObject, bool lockPlace=false) {
        if (lineToLock < nbrBlocksY) {
            // first block to lock is line to lock index
            for (int i = lineToLock; i < blocks.Count; i += nbrBlocksY)
            {
                if (blocks.Count > i)
                {
                    blocks[i].SetLock(typeObject, true);
                    if (lockPlace) {
                        blocks[i].SetLockPlaces(typeObject, true);
                    }
                }
            }
            UpdateSuperBlocks(typeObject);
        }
    }
    /// <summary>
    /// Calls LockLineBlock once per type, so weight and lock are recomputed for each listed rule.
    /// </summary>
    public void LockLineBlock2(int lineToLock, params RuleObject[] typesObject)
    {
        foreach (RuleObject type in typesObject) {
            LockLineBlock(lineToLock, type);
        }
        
    }

    /// <summary>
    /// Uses the same row stepping as LockLineBlock, but leaves each block unlocked and asks it to
    /// lock one line of squares inside it, then recomputes the rule's weight and lock.
    /// </summary>
    public void LockLineSquare(int lineBlockToLock,int lineSquareToLock, RuleObject typeObject)
    {
        if (lineBlockToLock < nbrBlocksY)
        {
            // first block to lock is line to lock index
            for (int i = lineBlockToLock; i < blocks.Count; i += nbrBlocksY)
            {
                if (blocks.Count > i)
                {
                    blocks[i].LockLineSquare(lineSquareToLock, typeObject);
                }
            }
            UpdateSuperBlocks(typeObject);
        }
    }

    /// <summary>
    /// Returns the row's blocks that are still unlocked for the rule, in column order from the
    /// left; a row out of range gives an empty list.
    /// </summary>
    public List<Block> GetLineBlock(int lineToGet, RuleObject typeObject)
    {
        List<Block> lstBlock = new List<Block>();
        if (lineToGet < nbrBlocksY)
        {
            // first block to get is line to get index
            for (int i = lineToGet; i < blocks.Count; i += nbrBlocksY)
            {
                if (blocks[i].IsLock(typeObject)==false)
                {
                    lstBlock.Add(blocks[i]);
                }
            }
            
        }
        return lstBlock;
    }
}
