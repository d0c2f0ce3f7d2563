/*
 * Builds a tile level from the pixels of a texture and answers grid questions the rest of the game
 * asks about it. Start reads each pixel once and matches its RGB to a block, a player start, the
 * respawn point or a creature. It fills the grid of block indices, then prints a GameObject per
 * cell, and can build a second background layer from another texture. DamageBlock, DestroyBlock,
 * ChangeBlock and the reveal in AllHostileCreaturesDied edit grid, gridHP and blocks together, so
 * those three arrays must stay in step. The ray casts walk the same grid cell by cell, and Awake
 * must run before Start because Start relies on blockData and gameHandler set there.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelScript : MonoBehaviour
{
    [HideInInspector]
    public int sizeX;//the total x size of the level
    [HideInInspector]
    public int sizeY;//the total y size of the level
    public Texture2D source;//the totality of the level!
    public Texture2D sourceBG;//the BG planes of the level!
    public bool custom;
    public int customLevelNum;
    /// <summary>
    /// Block indices into blockData, addressed [row, column], that is [y, x] in world terms. Row 0
    /// is the bottom pixel row because GetPixels32 starts at the bottom-left. A cell whose pixel
    /// matches nothing keeps the default 0.
    /// </summary>
    protected int[, ] grid;//tells where blocks are
    /// <summary>
    /// Remaining hit points per cell. They are reset to the block's toughness whenever a cell is
    /// printed or changed, and DamageBlock destroys the block once a hit would take them to zero or
    /// below.
    /// </summary>
    protected byte[, ] gridHP;
    /// <summary>
    /// Background block indices in the same layout as grid. Allocated only when the background
    /// texture is read, so it stays null otherwise.
    /// </summary>
    protected int[, ] gridBG;//tells where blocks are
    public BlockDataHolderScript blockDataHolder;
    /// <summary>
    /// Copied from blockDataHolder in Awake; its positions are the values stored in grid and
    /// gridBG.
    /// </summary>
    private BlockDataScript[] blockData;
    public bool useBGPlanes;
    public BGPlanes bgPlanes;
    /// <summary>
    /// Filled in pixel scan order (bottom row first, left to right). Slots that no yellow pixel
    /// reaches stay at (0,0), and the whole array is passed to SpawnPlayers.
    /// </summary>
    private Vector2[] start = new Vector2[10];//start positions/
    public LevelCreaturesSettings[] specialCreatures;
    public FamilyScript[] familyData;
    /// <summary>
    /// Parallel with hidedBlockTypes: entry i holds the (column, row) of a hidden block and
    /// hidedBlockTypes[i] its real block index. Both stay null when the level has no hidden blocks.
    /// </summary>
    private Vector2[] hidedBlockPos;
    private int[] hidedBlockTypes;
    protected Vector2 respawnPos;
    /// <summary>
    /// The GameObject printed for each grid cell, in the same [y, x] layout. It stays null for
    /// cells without a graphic and for pickups.
    /// </summary>
    protected GameObject[, ] blocks;
    protected GameObject[, ] blocksBG;
    public GameObject levelCompletePrefab;
    public GameObject levelReward;
    public Material levelRewardMat;
    /// <summary>
    /// z given to background blocks; foreground blocks sit at z 0.
    /// </summary>
    public float bgBlocksDistance = 2.5f;
    private GameHandler gameHandler;
    static private LevelScript instance;

    /// <summary>
    /// Prefabs for the frame of planes around the level. size is the spacing between side planes
    /// and sets how far outside the level they sit; distanceZ is their depth.
    /// </summary>
    [Serializable]
    public class BGPlanes
    {
        public GameObject bottomPlanePrefab;
        public GameObject leftPlanePrefab;
        public GameObject topPlanePrefab;
        public GameObject rightPlanePrefab;
        public GameObject topRightCornerPrefab;
        public GameObject topLeftCornerPrefab;
        public GameObject bottomLeftCornerPrefab;
        public GameObject bottomRightCornerPrefab;
        public int size;
        public int distanceZ;
    }

    /// <summary>
    /// A prefab spawned wherever a pixel's RGB equals color; alpha is not compared. faction is
    /// applied to the spawned creature.
    /// </summary>
    [Serializable]
    public class LevelCreaturesSettings
    {
        public GameObject prefab;
        public Faction faction;
        public Color32 color = Color.magenta;
    }

    static public LevelScript Instance
    {
        get
        {
            // Logs an error but still returns null when no level has run Awake, so the failure
            // shows up at the caller's first use.
            if (instance == null)
            {
                Debug.LogError("BEEB BOOP no lvl instance!");
            }
            return (instance);
        }
    }

    public void Awake()
    {
        instance = this;
        blockData = blockDataHolder.blockData;
        gameHandler = GameHandler.Instance;
        if (custom)
        {
            // Replaces source before Start reads it. The camera fly-through then begins over the
            // image center, using integer division: a 65x40 image gives (32, 20, -10).
            source = gameHandler.GetCustomLevel(customLevelNum);

            CameraController.Instance.flyThrough.startFrom = new Vector3(source.width / 2, source.height / 2, -10);
        }
    }

    private void Start()
    {
        sizeX = source.width;//reads the sizes
        sizeY = source.height;
        // Allocated rows by columns.
        grid = new int[sizeY, sizeX];
        int startProgress = 0;
        int x, y;
        Color32[] pixels = source.GetPixels32();//analyzes the level image and reads out where blocks and other things are
        GameState gs = gameHandler.GetGameState();
        // In both scans x walks rows and y walks columns. So grid[x, y] is [row, column],
        // Vector2(y, x) is (column, row), and pixels[(x * sizeX) + y] is the row-major pixel: in a
        // 4-wide image index 9 is row 2, column 1.
        for (x = 0; x < sizeY; x++)
        {
            for (y = 0; y < sizeX; y++)
            {
                Color32 c = pixels[(x * sizeX) + y];
                int specialBlockIndex = GetBlockFromColor(c);
                if (specialBlockIndex != -1)
                {
                    // A hidden block is recorded with its real index and shown as the white block
                    // until AllHostileCreaturesDied restores it.
                    if (blockData[specialBlockIndex].hideTillAllEnemiesDefeated)
                    {
                        ArrayUtilities.AddToVector2Array(new Vector2(y, x), ref hidedBlockPos);
                        ArrayUtilities.AddToIntArray(specialBlockIndex, ref hidedBlockTypes);
                        grid[x, y] = GetBlockFromColor(Color.white);
                    }
                    else
                    {
                        grid[x, y] = specialBlockIndex;
                    }
                }
                else if (c.r == 255 && c.g == 255 && c.b == 0)
                {
                    // Yellow pixels are player starts. Only the first 10 are kept, and any extra
                    // yellow cell is left as block 0 rather than white.
                    if (startProgress < start.Length)
                    {
                        start[startProgress] = new Vector2(y, x);
                        startProgress++;
                        grid[x, y] = GetBlockFromColor(Color.white);
                    }
                }
                else if (c.r == 255 && c.g == 0 && c.b == 255)
                {
                    // Magenta marks the respawn point; with several, the last in scan order wins.
                    // The cell itself becomes the white block.
                    respawnPos = new Vector2(y, x);
                    grid[x, y] = GetBlockFromColor(Color.white);
                }

                // In tournament states a red pixel places an opponent and skips creature placement
                // for that pixel.
                if (gs == GameState.TOURNAMENT_MATCH || gs == GameState.TOURNAMENT_LOBBY)
                {
                    if (c == Color.red)
                    {
                        gameHandler.PlaceTournamentOpponent(gameHandler.tournamentProgress, y, x);
                        continue;
                    }
                }

                // Block and creature matching are independent, so a pixel matching both gets both.
                // The arguments go column then row, so CreaturePlaceFromColor receives world x and
                // y.
                if (gs == GameState.ADVENTURE || gs == GameState.TOURNAMENT_LOBBY || gs == GameState.BATTLE_LOBBY)
                {
                    CreaturePlaceFromColor(c, y, x);
                }
            }
        }

        // Must come after the scan, because tiling reads neighbours from the finished grid.
        PrintLevel();//actually prints out the first version

        // Background is built only when a background texture exists, and in the editor only when
        // createBGInEditor is on. The loop indexes with source's sizes, so sourceBG must be at
        // least that large.
        if (sourceBG != null && (!Application.isEditor || gameHandler.createBGInEditor))
        {
            gridBG = new int[sizeY, sizeX];
            pixels = sourceBG.GetPixels32();//analyzes the level image and reads out where blocks and other things are
            for (x = 0; x < sizeY; x++)
            {
                for (y = 0; y < sizeX; y++)
                {
                    Color32 c = pixels[(x*sizeX) + y];
                    int specialBlockIndex = GetBlockFromColor(c);
                    if (specialBlockIndex != -1)
                    {
                        gridBG[x, y] = specialBlockIndex;
                    }
                }
            }
            PrintLevelBG();//actually prints out the first version
        }

        // Players spawn after the blocks exist, except in the menu and ceremony states.
        if (gs != GameState.MENU && gs != GameState.TOURNAMENT_CEREMONY && gs != GameState.BATTLE_CEREMONY)
        {
            gameHandler.SpawnPlayers(start);
        }
    }

    /// <summary>
    /// Rescans source and reprints only cells whose block index changed. Pixels matching no block,
    /// such as starts, respawn and creatures, are ignored here. All changes are collected before
    /// any is applied, so the grid is complete before printing. A hidden block's cell holds white
    /// while its pixel holds the hidden colour, so it counts as changed and is printed here.
    /// </summary>
    public void UpdateLevel()
    {
        Vector2[] listOfChangedBlocks = new Vector2[0];
        Color32[] pixels = source.GetPixels32();//analyzes the level image and reads out where blocks and other things are
        int x, y;
        for (x = 0; x < sizeY; x++)
        {
            for (y = 0; y < sizeX; y++)
            {
                Color32 c = pixels[(x * sizeX) + y];
                int specialBlockIndex = GetBlockFromColor(c);
                if (specialBlockIndex != -1)
                {
                    if (grid[x, y] != specialBlockIndex)
                    {
                        grid[x, y] = specialBlockIndex;
                        ArrayUtilities.AddToVector2Array(new Vector2(y, x), ref listOfChangedBlocks);
                    }
                }
            }
        }

        for (int i = 0; i < listOfChangedBlocks.Length; i++)
        {
            // Entries are (column, row), so .x is the x argument and .y indexes the grid row.
            ChangeBlock((int)listOfChangedBlocks[i].x, (int)listOfChangedBlocks[i].y, grid[(int)listOfChangedBlocks[i].y, (int)listOfChangedBlocks[i].x]);
        }

        if (sourceBG != null && (!Application.isEditor || gameHandler.createBGInEditor))
        {
            listOfChangedBlocks = new Vector2[0];
            pixels = sourceBG.GetPixels32();//analyzes the level image and reads out where blocks and other things are
            for (x = 0; x < sizeY; x++)
            {
                for (y = 0; y < sizeX; y++)
                {
                    Color32 c = pixels[(x*sizeX) + y];
                    int specialBlockIndex = GetBlockFromColor(c);
                    if (specialBlockIndex != -1)
                    {
                        if (gridBG[x, y] != specialBlockIndex)
                        {
                            gridBG[x, y] = specialBlockIndex;
                            ArrayUtilities.AddToVector2Array(new Vector2(y, x), ref listOfChangedBlocks);
                        }
                    }
                }
            }

            for (int i = 0; i < listOfChangedBlocks.Length; i++)
            {
                ChangeBlockBG((int)listOfChangedBlocks[i].x, (int)listOfChangedBlocks[i].y, gridBG[(int)listOfChangedBlocks[i].y, (int)listOfChangedBlocks[i].x]);
            }
        }
    }

    /// <summary>
    /// Returns the first blockData index whose RGB matches, ignoring alpha, or -1 when none does.
    /// </summary>
    protected int GetBlockFromColor(Color32 color)
    {
        for (int i = 0; i < blockData.Length; i++)
        {
            if (color.r == blockData[i].color.r && color.g == blockData[i].color.g && color.b == blockData[i].color.b)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    ///     This function is for other scripts at runtime!
    /// </summary>
    public GameObject SetBlockFromColor(int x, int y, Color32 color)
    {
        // The loop has no break, so when several entries share a colour the last index is used,
        // unlike GetBlockFromColor. An unknown colour leaves the cell untouched and returns null.
        int blockID = -1;
        for (int i = 0; i < blockData.Length; i++)
        {
            if (color.r == blockData[i].color.r && color.g == blockData[i].color.g && color.b == blockData[i].color.b)
            {
                blockID = i;
            }
        }
        if (blockID != -1)
        {
            return ChangeBlock(x, y, blockID);
        }
        return null;
    }

    /// <summary>
    ///     This function is for other scripts at runtime!
    /// </summary>
    public GameObject GetBlockObject(int x, int y)
    {
        // Null for cells without a graphic and for pickups.
        return blocks[y, x];
    }


    public int GetBlockType(int x, int y)
    {
        // Arguments are (x, y) while storage is [y, x].
        return grid[y, x];
    }
    /// <summary>
    /// Tries specialCreatures first, then familyData, and places at most one thing per pixel;
    /// returns whether anything matched. Null family entries are skipped. A special creature's
    /// prefab must carry DynamicObject and CreatureScript, because both are fetched and used
    /// directly.
    /// </summary>
    protected bool CreaturePlaceFromColor(Color32 color, int x, int y)
    {
        for (int i = 0; i < specialCreatures.Length; i++)
        {
            if (color.r == specialCreatures[i].color.r && color.g == specialCreatures[i].color.g && color.b == specialCreatures[i].color.b)
            {
                GameObject newGo = (GameObject)Instantiate(specialCreatures[i].prefab, new Vector3(x, y), Quaternion.identity);
                newGo.GetComponent<DynamicObject>().SetFaction((int)specialCreatures[i].faction);
                gameHandler.AddCreature(newGo.GetComponent<CreatureScript>());
                return true;
            }
        }

        for (int i = 0; i < familyData.Length; i++)
        {
            if (familyData[i] == null)
            {
                continue;
            }

            if (color.r == familyData[i].color.r && color.g == familyData[i].color.g && color.b == familyData[i].color.b)
            {
                familyData[i].CreateMember(new Vector2(x, y));
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Allocates blocks and gridHP fresh, so it is meant for the first print. Cells are then
    /// printed row by row from the bottom, left to right.
    /// </summary>
    protected virtual void PrintLevel()
    {
        blocks = new GameObject[sizeY, sizeX];
        gridHP = new byte[sizeY, sizeX];
        for (int i = 0; i < sizeY; i++)
        {
            for (int j = 0; j < sizeX; j++)
            {
                PrintBlock(j, i);
            }
        }

        if (useBGPlanes)
        {
            CreateBGPlanes();
        }
    }

    protected void PrintLevelBG()
    {
        blocksBG = new GameObject[sizeY, sizeX];
        for (int i = 0; i < sizeY; i++)
        {
            for (int j = 0; j < sizeX; j++)
            {
                PrintBlockBG(j, i, bgBlocksDistance);
            }
        }
    }

    protected void CreateBGPlanes()
    {
        // Rounds half the size up: size 5 gives 5 - 2 = 3, size 4 gives 2. Corners sit that far
        // outside the level, shifted by -0.5 because block centres are at integer coordinates.
        int halfPlaneSize = bgPlanes.size - (int)(bgPlanes.size * 0.5f);

        if (bgPlanes.bottomLeftCornerPrefab != null)
        {
            GameObject newPlane = (GameObject)Instantiate(bgPlanes.bottomLeftCornerPrefab, new Vector3(-halfPlaneSize - 0.5f, -halfPlaneSize - 0.5f, bgPlanes.distanceZ), Quaternion.identity);
            newPlane.layer = LayerMask.NameToLayer("BGBlocks");
            newPlane.transform.parent = transform;
        }

        if (bgPlanes.bottomRightCornerPrefab != null)
        {
            GameObject newPlane = (GameObject)Instantiate(bgPlanes.bottomRightCornerPrefab, new Vector3(sizeX + halfPlaneSize - 0.5f, -halfPlaneSize - 0.5f, bgPlanes.distanceZ), Quaternion.identity);
            newPlane.layer = LayerMask.NameToLayer("BGBlocks");
            newPlane.transform.parent = transform;
        }

        if (bgPlanes.topLeftCornerPrefab != null)
        {
            GameObject newPlane = (GameObject)Instantiate(bgPlanes.topLeftCornerPrefab, new Vector3(-halfPlaneSize - 0.5f, sizeY + halfPlaneSize - 0.5f, bgPlanes.distanceZ), Quaternion.identity);
            newPlane.layer = LayerMask.NameToLayer("BGBlocks");
            newPlane.transform.parent = transform;
        }

        if (bgPlanes.topRightCornerPrefab != null)
        {
            GameObject newPlane = (GameObject)Instantiate(bgPlanes.topRightCornerPrefab, new Vector3(sizeX + halfPlaneSize - 0.5f, sizeY + halfPlaneSize - 0.5f, bgPlanes.distanceZ), Quaternion.identity);
            newPlane.layer = LayerMask.NameToLayer("BGBlocks");
            newPlane.transform.parent = transform;
        }


        // Side planes go at each multiple of size from size up to sizeY - size. With sizeY 40 and
        // size 10 that is 10, 20 and 30, placed at y 9.5, 19.5 and 29.5.
        for (int i = bgPlanes.size; i <= sizeY - bgPlanes.size; i += bgPlanes.size)
        {
            if (bgPlanes.leftPlanePrefab != null)
            {
                GameObject newPlane = (GameObject)Instantiate(bgPlanes.leftPlanePrefab, new Vector3(-halfPlaneSize - 0.5f, i - 0.5f, bgPlanes.distanceZ), Quaternion.identity);
                newPlane.layer = LayerMask.NameToLayer("BGBlocks");
                newPlane.transform.parent = transform;
            }

            if (bgPlanes.rightPlanePrefab != null)
            {
                GameObject newPlane = (GameObject)Instantiate(bgPlanes.rightPlanePrefab, new Vector3(sizeX + halfPlaneSize - 0.5f, i - 0.5f, bgPlanes.distanceZ), Quaternion.identity);
                newPlane.layer = LayerMask.NameToLayer("BGBlocks");
                newPlane.transform.parent = transform;
            }
        }

        // The same spacing along the width for the top and bottom rows of planes.
        for (int i = bgPlanes.size; i <= sizeX - bgPlanes.size; i += bgPlanes.size)
        {
            if (bgPlanes.topPlanePrefab != null)
            {
                 GameObject newPlane = (GameObject)Instantiate(bgPlanes.topPlanePrefab, new Vector3(i - 0.5f, sizeY + halfPlaneSize - 0.5f, bgPlanes.distanceZ), Quaternion.identity);
                 newPlane.layer = LayerMask.NameToLayer("BGBlocks");
                 newPlane.transform.parent = transform;
            }
            
            if (bgPlanes.bottomPlanePrefab != null)
            {
                GameObject newPlane = (GameObject)Instantiate(bgPlanes.bottomPlanePrefab, new Vector3(i - 0.5f, -halfPlaneSize - 0.5f, bgPlanes.distanceZ), Quaternion.identity);
                newPlane.layer = LayerMask.NameToLayer("BGBlocks");
                newPlane.transform.parent = transform;
            }
        }
    }

    /// <summary>
    /// Builds cell (x, y) from grid, sets its HP and returns the printed object or null. A pickup
    /// spawns a loose object not tracked in blocks, and the cell becomes block 0. A pickup whose
    /// prefab name contains "Color" is skipped once PlayerPrefs holds a key with that name.
    /// Triggers and HP then use the cell's index after that change.
    /// </summary>
    protected GameObject PrintBlock(int x, int y)
    {
        if (!blockData[grid[y, x]].noGraphic)
        {
            if (blockData[grid[y, x]].isPickUp)
            {
                string colorKey = blockData[grid[y, x]].prefab.name;
                if (!colorKey.Contains("Color") || !PlayerPrefs.HasKey(colorKey))
                {
                    GameObject colorObj = (GameObject)Instantiate(blockData[grid[y, x]].prefab, new Vector3(x, y, 0), Quaternion.identity);
                    colorObj.layer = LayerMask.NameToLayer("WorldBodyParts");
                }
                // This rewrites grid during the print pass. Neighbours printed later see 0 here
                // when choosing their tile, while neighbours printed earlier saw the pickup's
                // index.
                grid[y, x] = 0;
            }
            else
            {
                GameObject prefabToInstantiate = blockData[grid[y, x]].prefab;
                // Tiling blocks pick a variant from their neighbours; an empty variant falls back
                // to tb.b.N.
                TilingBlockDataScript tileBlock = blockData[grid[y, x]].GetComponent<TilingBlockDataScript>();
                if (tileBlock)
                {
                    prefabToInstantiate = DetermineTileAt(x, y, tileBlock);
                    if (prefabToInstantiate == null)
                    {
                        prefabToInstantiate = tileBlock.b.N;
                    }
                }

                if (prefabToInstantiate == null)
                {
                    print(blockData[grid[y, x]].name);
                }

                blocks[y, x] = (GameObject)Instantiate(prefabToInstantiate, new Vector3(x, y, 0), Quaternion.identity);
                blocks[y, x].name = "block" + x + y;
                blocks[y, x].layer = LayerMask.NameToLayer("LvlBlocks");

                blocks[y, x].transform.parent = transform;
            }
        }
        if (blockData[grid[y, x]].interactsOn != BlockDataScript.InteractsOn.nothing)
        {
            if (blockData[grid[y, x]].interactActionTrigger)
            {
                Instantiate(blockData[grid[y, x]].interactActionTrigger, new Vector3(x, y, 0), Quaternion.identity);
            }
        }

        // HP is set even for pickups and blocks without a graphic.
        gridHP[y, x] = (byte)blockData[grid[y, x]].toughness;

        return blocks[y, x];
    }

    /// <summary>
    /// Background counterpart of PrintBlock: no pickups, triggers or HP, tiling reads gridBG, and z
    /// is the depth passed in.
    /// </summary>
    protected void PrintBlockBG(int x, int y, float z)
    {
        if (!blockData[gridBG[y, x]].noGraphic)
        {
            GameObject prefabToInstantiate = blockData[gridBG[y, x]].prefab;
            TilingBlockDataScript tileBlock = blockData[gridBG[y, x]].GetComponent<TilingBlockDataScript>();
            if (tileBlock)
            {
                prefabToInstantiate = DetermineBGTileAt(x, y, tileBlock, gridBG);
                if (prefabToInstantiate == null)
                {
                    prefabToInstantiate = tileBlock.b.N;
                }
            }

            blocksBG[y, x] = (GameObject)Instantiate(prefabToInstantiate, new Vector3(x, y, z), Quaternion.identity);
            blocksBG[y, x].layer = LayerMask.NameToLayer("BGBlocks");
            blocksBG[y, x].name = "blockBG" + x + y;
            blocksBG[y, x].transform.parent = transform;
        }
    }

    /// <summary>
    /// Builds a 4-bit mask of connected sides: bit 0 north (y + 1), bit 1 east, bit 2 south, bit 3
    /// west. A side counts as connected when it is off the map, holds the same index, or holds a
    /// block listed in blendsWith. Example: the same block above and to the right gives 1 + 2 = 3,
    /// the SW piece; above and below gives 5, the vertical tube; all four give 15, center. Only
    /// grid is read, so ChangeBlock on one cell leaves its neighbours' variants as they were.
    /// </summary>
    public GameObject DetermineTileAt(int x, int y, TilingBlockDataScript tb)
    {
        byte blindnessMap = 0;

        //N
        if (!IsLegal(x, y + 1) || grid[y + 1, x] == grid[y, x] || BlendsWith(x, y + 1, tb))
        {
            blindnessMap = TurnBitPositionOn(blindnessMap, 0);
        }

        if (!IsLegal(x + 1, y) || grid[y, x + 1] == grid[y, x] || BlendsWith(x + 1, y, tb))
        {
            blindnessMap = TurnBitPositionOn(blindnessMap, 1);
        }

        if (!IsLegal(x, y - 1) || grid[y - 1, x] == grid[y, x] || BlendsWith(x, y - 1, tb))
        {
            blindnessMap = TurnBitPositionOn(blindnessMap, 2);
        }

        if (!IsLegal(x - 1, y) || grid[y, x - 1] == grid[y, x] || BlendsWith(x - 1, y, tb))
        {
            blindnessMap = TurnBitPositionOn(blindnessMap, 3);
        }

        // Each value from 0 to 15 has a branch, so a null result comes from a variant left empty
        // in tb.b.
        if (blindnessMap == 0)
        {
            return tb.b.single;
        }
        if (blindnessMap == 1)
        {
            return tb.b.exoS;
        }
        if (blindnessMap == 2)
        {
            return tb.b.exoW;
        }
        if (blindnessMap == 3)
        {
            return tb.b.SW;
        }
        if (blindnessMap == 4)
        {
            return tb.b.exoN;
        }
        if (blindnessMap == 5)
        {
            return tb.b.tubeVert;
        }
        if (blindnessMap == 6)
        {
            return tb.b.NW;
        }
        if (blindnessMap == 7)
        {
            return tb.b.W;
        }
        if (blindnessMap == 8)
        {
            return tb.b.exoE;
        }
        if (blindnessMap == 9)
        {
            return tb.b.SE;
        }
        if (blindnessMap == 10)
        {
            return tb.b.tubeHori;
        }
        if (blindnessMap == 11)
        {
            return tb.b.S;
        }
        if (blindnessMap == 12)
        {
            return tb.b.NE;
        }
        if (blindnessMap == 13)
        {
            return tb.b.E;
        }
        if (blindnessMap == 14)
        {
            return tb.b.N;
        }
        if (blindnessMap == 15)
        {
            return tb.b.center;
        }
        return null;
    }

    /// <summary>
    /// Same mask over the grid passed in. IsLegal still uses sizeX and sizeY, so bgGrid must have
    /// those dimensions.
    /// </summary>
    public GameObject DetermineBGTileAt(int x, int y, TilingBlockDataScript tb, int[, ] bgGrid)
    {

        byte blindnessMap = 0;

        //N
        if (!IsLegal(x, y + 1) || bgGrid[y + 1, x] == bgGrid[y, x] || BGBlendsWith(x, y + 1, tb, bgGrid))
        {
            blindnessMap = TurnBitPositionOn(blindnessMap, 0);
        }

        if (!IsLegal(x + 1, y) || bgGrid[y, x + 1] == bgGrid[y, x] || BGBlendsWith(x + 1, y, tb, bgGrid))
        {
            blindnessMap = TurnBitPositionOn(blindnessMap, 1);
        }

        if (!IsLegal(x, y - 1) || bgGrid[y - 1, x] == bgGrid[y, x] || BGBlendsWith(x, y - 1, tb, bgGrid))
        {
            blindnessMap = TurnBitPositionOn(blindnessMap, 2);
        }

        if (!IsLegal(x - 1, y) || bgGrid[y, x - 1] == bgGrid[y, x] || BGBlendsWith(x - 1, y, tb, bgGrid))
        {
            blindnessMap = TurnBitPositionOn(blindnessMap, 3);
        }

        if (blindnessMap == 0)
        {
            return tb.b.single;
        }
        if (blindnessMap == 1)
        {
            return tb.b.exoS;
        }
        if (blindnessMap == 2)
        {
            return tb.b.exoW;
        }
        if (blindnessMap == 3)
        {
            return tb.b.SW;
        }
        if (blindnessMap == 4)
        {
            return tb.b.exoN;
        }
        if (blindnessMap == 5)
        {
            return tb.b.tubeVert;
        }
        if (blindnessMap == 6)
        {
            return tb.b.NW;
        }
        if (blindnessMap == 7)
        {
            return tb.b.W;
        }
        if (blindnessMap == 8)
        {
            return tb.b.exoE;
        }
        if (blindnessMap == 9)
        {
            return tb.b.SE;
        }
        if (blindnessMap == 10)
        {
            return tb.b.tubeHori;
        }
        if (blindnessMap == 11)
        {
            return tb.b.S;
        }
        if (blindnessMap == 12)
        {
            return tb.b.NE;
        }
        if (blindnessMap == 13)
        {
            return tb.b.E;
        }
        if (blindnessMap == 14)
        {
            return tb.b.N;
        }
        if (blindnessMap == 15)
        {
            return tb.b.center;
        }
        return null;
    }

    /// <summary>
    /// Compares the neighbour's BlockDataScript by reference with each entry; a null list never
    /// blends. The callers' || short-circuits, so this only runs for cells inside the map.
    /// </summary>
    private bool BlendsWith(int x, int y, TilingBlockDataScript tb)
    {
        if (tb.blendsWith == null)
        {
            return false;
        }

        for (int i = 0; i < tb.blendsWith.Length; i++)
        {
            if (blockData[grid[y, x]] == tb.blendsWith[i])
            {
                return true;
            }
        }

        return false;
    }

    private bool BGBlendsWith(int x, int y, TilingBlockDataScript tb, int[, ] bgGrid)
    {
        if (tb.blendsWith == null)
        {
            return false;
        }

        for (int i = 0; i < tb.blendsWith.Length; i++)
        {
            if (blockData[bgGrid[y, x]] == tb.blendsWith[i])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// For example, value 1 with bitPosition 2 gives 1 | 4 = 5.
    /// </summary>
    private byte TurnBitPositionOn(byte value, int bitPosition)
    {
        return (byte)(value | (1 << bitPosition));
    }

    /// <summary>
    /// Ends an adventure fight when its state is FIGHT, then reveals hidden blocks in any state. On
    /// level 6 a block with RGB (0,0,255) goes to a fixed cell chosen by scene name; other levels
    /// show the level-complete screen after a delay. The hidden arrays are kept, so each later call
    /// prints them again.
    /// </summary>
    public void AllHostileCreaturesDied()
    {
        if (gameHandler.levelProgress==GameHandler.LevelProgressState.FIGHT && gameHandler.GetGameState() == GameState.ADVENTURE)
        {
            gameHandler.fightWinnerDetermined = true;
            
            //Hack for the level exit barrel!!!
            if (GameHandler.Instance.atLevel==6)
            {
                if (Application.loadedLevelName.Contains("Fight0"))
                {
                    // Alpha is ignored by the colour match; if no block has this RGB, nothing
                    // changes.
                    SetBlockFromColor(50, 18, new Color32(0, 0, 255, 0));
                }
                else if (Application.loadedLevelName.Contains("Fight1"))
                {
                    SetBlockFromColor(75, 18, new Color32(0, 0, 255, 0));
                }
            }
            else
            {
                StartCoroutine(CreateLevelComplete());//leave fight zone
            }
        }

        if (hidedBlockPos == null)
        {
            return;
        }

        // The first pass restores grid and HP for every hidden cell before any is printed. That
        // way DetermineTileAt in the second pass sees hidden neighbours as their real types, and
        // their tiles join.
        for (int i = 0; i < hidedBlockPos.Length; i++)
        {
            int x = (int)hidedBlockPos[i].x;
            int y = (int)hidedBlockPos[i].y;
            if (blocks[y, x] != null)
            {
                Destroy(blocks[y, x]);
            }
            grid[y, x] = hidedBlockTypes[i];
            gridHP[y, x] = (byte)blockData[grid[y, x]].toughness;
        }

        for (int i = 0; i < hidedBlockPos.Length; i++)
        {
            ChangeBlock((int)hidedBlockPos[i].x, (int)hidedBlockPos[i].y, hidedBlockTypes[i]);
        }
    }

    /// <summary>
    /// Waits one second, spawns the level-complete prefab at y -100000 and hands it the reward
    /// object and material.
    /// </summary>
    public IEnumerator CreateLevelComplete()
    {
        yield return new WaitForSeconds(1f);
        LevelCompleteGUIScript levelCompleteGUI = ((GameObject)Instantiate(levelCompletePrefab, Vector3.down * 100000, Quaternion.identity)).GetComponent<LevelCompleteGUIScript>();
        levelCompleteGUI.InitLevelComplete(levelReward,levelRewardMat, true);
    }

    public void BlockTeleport(int x, int y, Transform t)
    {
        // The cell must hold a printed object carrying TeleportBlockScript.
        blocks[y, x].GetComponent<TeleportBlockScript>().Teleport(t);
    }

    /// <summary>
    /// True only for solid blocks that are unbreakable or whose toughness exceeds the argument.
    /// Toughness 3 against 2 gives true, against 3 gives false, and a non-solid block always gives
    /// false.
    /// </summary>
    public bool BlockIsTougherThan(int x, int y, int toughness)
    {
        return ((!GetBlockIsBreakable(x, y) || GetBlockToughness(x, y) > toughness) && GetSolidBlock(x, y));
    }

    public bool GetSolidBlock(int x, int y)
    {
        if (blockData[grid[y, x]].solid)
        {
            return true;
        }
        return false;
    }

    public bool GetBlockIsSlippery(int x, int y)
    {
        if (blockData[grid[y, x]].slippery)
            return true;

        return false;
    }

    public bool GetBlockIsPassable(int x, int y)
    {
        // A solid platform still counts as passable, as does any block damagable by anything.
        if (!blockData[grid[y, x]].solid || blockData[grid[y, x]].damagableByAnything || blockData[grid[y, x]].platform)
        {
            return true;
        }
        return false;
    }

    public bool BlockIsPlatform(int x, int y)
    {
        if (blockData[grid[y, x]].platform)
        {
            return true;
        }
        return false;
    }

    public bool GetBlockIsBreakable(int x, int y)
    {
        if (blockData[grid[y, x]].unbreakable)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Explosive blocks get a single ExplodeBlockScript holding their cell; the existing-component
    /// check prevents a second one. The cell must have a printed object.
    /// </summary>
    public void ActivateBlock(int x, int y)
    {
        if (blockData[grid[y, x]].explosionHitbox != null && blocks[y, x].GetComponent<ExplodeBlockScript>() == null)
        {
            ExplodeBlockScript expBlock = blocks[y, x].AddComponent<ExplodeBlockScript>();
            expBlock.x = x;
            expBlock.y = y;
        }
    }

    /// <summary>
    /// The hit effect and sound play on every call. The check is done in int: HP 3 with damage 2
    /// leaves 1, while damage 3 or more calls DestroyBlock. The byte subtraction only runs when the
    /// result stays above zero.
    /// </summary>
    public void DamageBlock(int x, int y, int damage)
    {
        ActivateBlock(x, y);

        if (blockData[grid[y, x]].hitEffect != null)
        {
            Instantiate(blockData[grid[y, x]].hitEffect, new Vector2(x,y), blockData[grid[y, x]].transform.localRotation);
        }
        gameHandler.PlayClip(blockData[grid[y, x]].hitSound, true);
        
        if (gridHP[y, x] - damage <= 0)
        {
            DestroyBlock(x, y);
        }
        else
        {
            gridHP[y, x] -= (byte)damage;
        }
    }

    public float GetBlockToughness(int x, int y)
    {
        return blockData[grid[y, x]].toughness;
    }

    public bool GetBlockHasGraphic(int x, int y)
    {
        return !blockData[grid[y, x]].noGraphic;
    }

    public bool GetBlockSeeThrough(int x, int y)
    {
        return blockData[grid[y, x]].canSeeThrough;
    }

    public bool GetBlockDamagableByAnything(int x, int y)
    {
        return blockData[grid[y, x]].damagableByAnything;
    }

    public BlockDataScript.InteractsOn GetBlockInteractsOn(int x, int y)
    {
        return blockData[grid[y, x]].interactsOn;
    }

    public bool GetBlockInteractsOn(int x, int y, BlockDataScript.InteractsOn type)
    {
        return blockData[grid[y, x]].interactsOn == type;
    }

    public BlockDataScript Interact(int x, int y, CreatureScript creature)
    {
        return blockData[grid[y, x]].InteractBehavoir(x, y, creature);
    }

    public BlockDataScript Interact(int x, int y, CreatureScript creature, MainDirection dir)
    {
        return blockData[grid[y, x]].InteractBehavoir(x, y, creature, dir);
    }

    /// <summary>
    /// Weighted choice by occurence. With weights 1 and 3 the total is 4; a roll of 2.5 passes
    /// cumulative 1, then reaches 4 ≥ 2.5 and picks index 1. With all weights zero the roll is 0
    /// and the first entry wins.
    /// </summary>
    private int PickObjToDrop(int x, int y)
    {
        float totalPossibilities = 0;
        for (int i = 0; i < blockData[grid[y, x]].rewards.Length; i++)
        {
            totalPossibilities += blockData[grid[y, x]].rewards[i].occurence;
        }

        float currentPossibilityCount = 0;
        float randomChoice = UnityEngine.Random.Range(0f, totalPossibilities);
        int rewardChoice;
        for (rewardChoice = 0; rewardChoice < blockData[grid[y, x]].rewards.Length; rewardChoice++)
        {
            currentPossibilityCount += blockData[grid[y, x]].rewards[rewardChoice].occurence;
            if (currentPossibilityCount >= randomChoice)
            {
                break;
            }
        }

        return rewardChoice;
    }

    public bool IsLegal(int x, int y)
    {
        if (x < 0 || x >= sizeX || y < 0 || y >= sizeY)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True for the outermost ring of cells and for anything outside the map.
    /// </summary>
    public bool IsEdge(int x, int y)
    {
        if (x <= 0 || x >= sizeX - 1 || y <= 0 || y >= sizeY - 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Explosion, rewards and break effects all read grid and blocks before the cell is reset to
    /// white and its object destroyed, so this order must stay. gridHP is left as is; ChangeBlock
    /// and PrintBlock reset it. Break effects use blocks[y, x].transform, so they need a printed
    /// object.
    /// </summary>
    public void DestroyBlock(int x, int y)
    {
        if (blockData[grid[y, x]].explosionHitbox != null)
        {
            HitBoxScript hitbox = ((GameObject)Instantiate(blockData[grid[y, x]].explosionHitbox, new Vector3(x,y), Quaternion.identity)).GetComponent<HitBoxScript>();
            if (blocks[y, x].GetComponent<BlockOwnerScript>())
            {
                // The explosion inherits owner and faction when the block carries
                // BlockOwnerScript.
                hitbox.owner = blocks[y, x].GetComponent<BlockOwnerScript>().owner;
                hitbox.faction = blocks[y, x].GetComponent<BlockOwnerScript>().faction;
            }
        }

        if (blockData[grid[y, x]].rewards.Length != 0)
        {
            CreateRewards(x,y);
        }

        if (blockData[grid[y, x]].breakEffect != null)
        {
            for (int i = 0; i < blockData[grid[y, x]].breakEffect.Length; i++)
            {
                GameObject go = (GameObject)Instantiate(blockData[grid[y, x]].breakEffect[i], blocks[y, x].transform.position, Quaternion.identity);
                // Only an effect named blockDestroy receives the block's material.
                if (blockData[grid[y, x]].breakEffect[i].name == "blockDestroy")
                    go.GetComponent<AnimatedEffectScript>().SetMat(blocks[y, x].renderer.material);
            }
        }

        gameHandler.PlayClip(blockData[grid[y, x]].destroySound, true);
        grid[y, x] = GetBlockFromColor(Color.white);
        Destroy(blocks[y, x]);
    }

    /// <summary>
    /// Picks one reward and spawns amount copies. Component checks run in order: body part, family,
    /// dynamic object, and otherwise a plain object, only in ADVENTURE. A reward with a null obj
    /// drops nothing.
    /// </summary>
    public void CreateRewards(int x, int y)
    {
        int rewardChoice = PickObjToDrop(x, y);
        if (blockData[grid[y, x]].rewards[rewardChoice].obj == null)
        {
            return;
        }
        if (blockData[grid[y, x]].rewards[rewardChoice].obj.GetComponent<BodyPartScript>() != null)
        {
            GameObject prefab = blockData[grid[y, x]].rewards[rewardChoice].obj;
            string dropItemName = prefab.name;
            for (var o = 0; o < blockData[grid[y, x]].rewards[rewardChoice].amount; o++)
            {
                BodyPartScript newBSP = ((GameObject)Instantiate(prefab, new Vector2(x, y), Quaternion.identity)).GetComponent<BodyPartScript>();
                // Resets the name to the prefab's, dropping the "(Clone)" suffix that Instantiate
                // adds.
                newBSP.gameObject.name = dropItemName;
                newBSP.SetMaterial(blockData[grid[y, x]].rewardMat);
                newBSP.SetState(BodyPartState.appear);
            }
        }
        else if (blockData[grid[y, x]].rewards[rewardChoice].obj.GetComponent<FamilyScript>() != null)
        {
            FamilyScript familyScr = blockData[grid[y, x]].rewards[rewardChoice].obj.GetComponent<FamilyScript>();
            for (var o = 0; o < blockData[grid[y, x]].rewards[rewardChoice].amount; o++)
            {
                familyScr.CreateMember(new Vector2(x, y));
            }
        }
        else if (blockData[grid[y, x]].rewards[rewardChoice].obj.GetComponent<DynamicObject>() != null)
        {
            for (var o = 0; o < blockData[grid[y, x]].rewards[rewardChoice].amount; o++)
            {
                GameObject go = (GameObject)Instantiate(blockData[grid[y, x]].rewards[rewardChoice].obj, new Vector2(x, y), Quaternion.identity);
                gameHandler.AddCreature(go.GetComponent<CreatureScript>());
                // Creatures released from blocks join the player faction.
                go.GetComponent<DynamicObject>().SetFaction((int)Faction.PLAYER);
            }
        }
        else if (GameHandler.Instance.GetGameState() == GameState.ADVENTURE)
        {
            for (var o = 0; o < blockData[grid[y, x]].rewards[rewardChoice].amount; o++)
            {
                Instantiate(blockData[grid[y, x]].rewards[rewardChoice].obj, new Vector2(x, y), Quaternion.identity);
            }
        }
    }

    /// <summary>
    /// Clears the cell to white with no effects, rewards, sound or HP change.
    /// </summary>
    public void RemoveBlock(int x, int y)
    {
        grid[y, x] = GetBlockFromColor(Color.white);
        Destroy(blocks[y, x]);
    }

    /// <summary>
    /// Changes only the index: no object is printed and HP is not reset. The byte parameter limits
    /// types to 0–255.
    /// </summary>
    public void SetBlock(int x, int y, byte type)
    {
        grid[y, x] = type;
    }

    /// <summary>
    /// Destroys the old object, sets the type, resets HP and prints. Neighbouring tiles are not
    /// recomputed.
    /// </summary>
    public GameObject ChangeBlock(int x, int y, int type)
    {
        if (blocks[y, x] != null)
        {
            Destroy(blocks[y, x]);
        }
        grid[y, x] = type;
        gridHP[y, x] = (byte)blockData[grid[y, x]].toughness;
        return PrintBlock(x, y);
    }

    /// <summary>
    /// Needs gridBG and blocksBG, which exist only when the background was built in Start.
    /// </summary>
    public void ChangeBlockBG(int x, int y, int type)
    {
        if (blocksBG[y, x] != null)
        {
            Destroy(blocksBG[y, x]);
        }

        gridBG[y, x] = type;
        PrintBlockBG(x, y, bgBlocksDistance);
    }

    /// <summary>
    /// pos is rounded to the nearest cell by adding 0.5 and truncating toward zero: (3.4, 2.6)
    /// gives (3, 3), and x = -0.9 gives cell 0. Only that one cell decides the result: inside the
    /// map and not solid.
    /// </summary>
    public bool IsOpenAt(Vector2 pos, float margin, Bounds b)
    {
        int x = (int)(pos.x + 0.5f);
        int y = (int)(pos.y + 0.5f);
        if (!IsLegal(x, y))
        {
            return false;
        }

        //if there is a block...
        if (GetSolidBlock(x, y))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Steps through the grid one boundary at a time. The 0.5 shift makes cell n span [n, n+1].
    /// Returns true when the ray passes maxDist or leaves the map without meeting a non-see-through
    /// block. Returns false when blocked, with hitBlockX/Y set to that cell. The starting cell
    /// itself is never tested.
    /// </summary>
    public bool SightRayCast(Vector2 origin, Vector2 dir, float maxDist, ref RayInfo rayInfo)
    {
        origin += 0.5f * Vector2.one;
        int mapX = (int)origin.x;
        int mapY = (int)origin.y;

        Vector2 sideDist;
        Vector2 deltaDist;
        // Ray length per one unit of x or y: dir (1,1) gives √2 for both. A zero x with non-zero y
        // makes deltaDist.x infinite, so x is never stepped.
        deltaDist.x = Mathf.Sqrt(1 + (dir.y * dir.y) / (dir.x * dir.x));
        deltaDist.y = Mathf.Sqrt(1 + (dir.x * dir.x) / (dir.y * dir.y));

        int stepX;
        int stepY;
        int hit = 0;
        int side = 0;
        if (dir.x < 0)
        {
            stepX = -1;
            // sideDist is the ray length to the first x or y boundary from the origin.
            sideDist.x = (origin.x - mapX) * deltaDist.x;
        }
        else
        {
            stepX = 1;
            sideDist.x = (mapX + 1.0f - origin.x) * deltaDist.x;
        }

        if (dir.y < 0)
        {
            stepY = -1;
            sideDist.y = (origin.y - mapY) * deltaDist.y;
        }
        else
        {
            stepY = 1;
            sideDist.y = (mapY + 1.0f - origin.y) * deltaDist.y;
        }

        // Each pass crosses whichever boundary is nearer. side 0 means an x step (vertical line
        // crossed), 1 a y step.
        while (hit == 0)
        {
            if (sideDist.x < sideDist.y)
            {
                sideDist.x += deltaDist.x;
                mapX += stepX;
                side = 0;
            }
            else
            {
                sideDist.y += deltaDist.y;
                mapY += stepY;
                side = 1;
            }

            if (side == 1)
            {
                // (1 - stepY) / 2 is integer division: 0 when stepping up, meaning the new cell's
                // bottom edge, and 1 when stepping down, meaning its top edge. The quotient is the
                // ray parameter at that edge.
                rayInfo.hitPoint.x = (origin.x) + (((mapY - origin.y + (1 - stepY) / 2) / dir.y) * dir.x);
                rayInfo.hitPoint.y = (origin.y) + (((mapY - origin.y + (1 - stepY) / 2) / dir.y) * dir.y);
            }
            else
            {
                // Example: world origin (0,0) with dir (1,0) shifts to (0.5,0.5) and sideDist.x is
                // 0.5. Stepping to mapX 1 gives t = (1 - 0.5 + 0) / 1 = 0.5 and hit (1, 0.5),
                // which is world (0.5, 0) at distance 0.5.
                rayInfo.hitPoint.x = (origin.x) + (((mapX - origin.x + (1 - stepX) / 2) / dir.x) * dir.x);
                rayInfo.hitPoint.y = (origin.y) + (((mapX - origin.x + (1 - stepX) / 2) / dir.x) * dir.y);
            }
            rayInfo.hitPoint -= 0.5f * Vector2.one;
            
            rayInfo.distance = (rayInfo.hitPoint + 0.5f * Vector2.one - origin).magnitude;
            if (rayInfo.distance > maxDist)
            {
                hit = 2;
                continue;
            }

            if (!IsLegal(mapX, mapY))
            {
                hit = 2;
                continue;
            }
            if (!blockData[grid[mapY, mapX]].canSeeThrough)
            {
                rayInfo.hitBlockX = mapX;
                rayInfo.hitBlockY = mapY;
                hit = 1;
            }
        }
        rayInfo.hitSide = side;
        if (hit != 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same walk, but it searches for the first spot where motion's collider fits. On the first
    /// step it checks origin2 itself. Later, for each legal non-solid cell entered, it tries the
    /// boundary point pushed past the crossed edge by the collider's half-extent. Returns false
    /// once SetPosition has placed the object, or true when maxDist passes without a fit. Leaving
    /// the map does not end the walk.
    /// </summary>
    public bool TeleRayCast(Vector2 origin2, Vector2 dir, float maxDist, MotionScript motion, ref RayInfo rayInfo)
    {
        Vector2 origin = origin2 + 0.5f * Vector2.one;
        int mapX = (int)origin.x;
        int mapY = (int)origin.y;
        Vector2 sideDist;
        Vector2 deltaDist;
        deltaDist.x = Mathf.Sqrt(1 + (dir.y * dir.y) / (dir.x * dir.x));
        deltaDist.y = Mathf.Sqrt(1 + (dir.x * dir.x) / (dir.y * dir.y));
        int stepX;
        int stepY;
        int hit = 0;
        int side = 0;
        if (dir.x < 0)
        {
            stepX = -1;
            sideDist.x = (origin.x - mapX) * deltaDist.x;
        }
        else
        {
            stepX = 1;
            sideDist.x = (mapX + 1.0f - origin.x) * deltaDist.x;
        }
        if (dir.y < 0)
        {
            stepY = -1;
            sideDist.y = (origin.y - mapY) * deltaDist.y;
        }
        else
        {
            stepY = 1;
            sideDist.y = (mapY + 1.0f - origin.y) * deltaDist.y;
        }

        bool firstCheck = true;
        while (hit == 0)
        {
            if (sideDist.x < sideDist.y)
            {
                sideDist.x += deltaDist.x;
                mapX += stepX;
                side = 0;
            }
            else
            {
                sideDist.y += deltaDist.y;
                mapY += stepY;
                side = 1;
            }
            if (side == 1)
            {
                rayInfo.hitPoint.x = (origin.x) + (((mapY - origin.y + (1 - stepY) / 2) / dir.y) * dir.x);
                rayInfo.hitPoint.y = (origin.y) + (((mapY - origin.y + (1 - stepY) / 2) / dir.y) * dir.y);
            }
            else
            {
                rayInfo.hitPoint.x = (origin.x) + (((mapX - origin.x + (1 - stepX) / 2) / dir.x) * dir.x);
                rayInfo.hitPoint.y = (origin.y) + (((mapX - origin.x + (1 - stepX) / 2) / dir.x) * dir.y);
            }
            rayInfo.hitBlockX = mapX;
            rayInfo.hitBlockY = mapY;
            rayInfo.hitPoint -= 0.5f * Vector2.one;
            // Measured in world coordinates from the unshifted origin2.
            rayInfo.distance = (rayInfo.hitPoint - origin2).magnitude;
            Vector2 fitPos;
            if (rayInfo.distance > maxDist)
            {
                hit = 2;
                continue;
            }

            if (firstCheck)
            {
                if (!motion.CollidesAtPoint(origin2))
                {
                    hit = 1;
                    motion.SetPosition(origin2);

                    continue;
                }
            }
            else if (IsLegal(mapX, mapY) && !blockData[grid[mapY, mapX]].solid)
            {
                fitPos = rayInfo.hitPoint;
                if (side == 0)
                {
                    if (dir.x > 0)
                    {
                        // With extents.x 0.4 moving right, fitPos.x becomes the boundary + 0.4001,
                        // so the collider's left edge just clears the edge.
                        fitPos.x += motion.collider.bounds.extents.x + 0.0001f;
                    }
                    else
                    {
                        fitPos.x -= motion.collider.bounds.extents.x + 0.0001f;
                    }
                }
                else
                {
                    if (dir.y > 0)
                    {
                        fitPos.y += motion.collider.bounds.extents.y + 0.0001f;
                    }
                    else
                    {
                        fitPos.y -= motion.collider.bounds.extents.y + 0.0001f;
                    }
                }
                if (!motion.CollidesAtPoint(fitPos))
                {
                    hit = 1;
                    motion.SetPosition(fitPos);

                    continue;
                }
            }
            // The first crossing is spent on the origin test, so the first neighbouring cell is
            // never tried as a fit.
            firstCheck = false;
        }
        rayInfo.hitSide = side;
        if (hit != 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same walk as SightRayCast, but blocks stop it when they lack canShootThrough.
    /// </summary>
    public bool ShotRayCast(Vector2 origin, Vector2 dir, float maxDist, ref RayInfo rayInfo)
    {
        origin += 0.5f * Vector2.one;
        int mapX = (int)origin.x;
        int mapY = (int)origin.y;

        Vector2 sideDist;
        Vector2 deltaDist;
        deltaDist.x = Mathf.Sqrt(1 + (dir.y * dir.y) / (dir.x * dir.x));
        deltaDist.y = Mathf.Sqrt(1 + (dir.x * dir.x) / (dir.y * dir.y));

        int stepX;
        int stepY;
        int hit = 0;
        int side = 0;
        if (dir.x < 0)
        {
            stepX = -1;
            sideDist.x = (origin.x - mapX) * deltaDist.x;
        }
        else
        {
            stepX = 1;
            sideDist.x = (mapX + 1.0f - origin.x) * deltaDist.x;
        }


        if (dir.y < 0)
        {
            stepY = -1;
            sideDist.y = (origin.y - mapY) * deltaDist.y;
        }
        else
        {
            stepY = 1;
            sideDist.y = (mapY + 1.0f - origin.y) * deltaDist.y;
        }

        while (hit == 0)
        {
            if (sideDist.x < sideDist.y)
            {
                sideDist.x += deltaDist.x;
                mapX += stepX;
                side = 0;
            }
            else
            {
                sideDist.y += deltaDist.y;
                mapY += stepY;
                side = 1;
            }

            if (side == 1)
            {
                rayInfo.hitPoint.x = (origin.x) + (((mapY - origin.y + (1 - stepY) / 2) / dir.y) * dir.x);
                rayInfo.hitPoint.y = (origin.y) + (((mapY - origin.y + (1 - stepY) / 2) / dir.y) * dir.y);
            }
            else
            {
                rayInfo.hitPoint.x = (origin.x) + (((mapX - origin.x + (1 - stepX) / 2) / dir.x) * dir.x);
                rayInfo.hitPoint.y = (origin.y) + (((mapX - origin.x + (1 - stepX) / 2) / dir.x) * dir.y);
            }
            rayInfo.hitPoint -= 0.5f * Vector2.one;
            
            rayInfo.distance = (rayInfo.hitPoint + 0.5f * Vector2.one - origin).magnitude;
            
            if (rayInfo.distance > maxDist)
            {
                hit = 2;
                continue;
            }

            if (!IsLegal(mapX, mapY))
            {
                hit = 2;
                continue;
            }

            if (!blockData[grid[mapY, mapX]].canShootThrough)
            {
                rayInfo.hitBlockX = mapX;
                rayInfo.hitBlockY = mapY;
                hit = 1;
            }
        }
        rayInfo.hitSide = side;
        
        if (hit != 1)
        {
            return true;
        }
        return false;
    }

    public Vector3 GetDoorLocation()
    {
        // Horizontal centre, ten rows below the top: 64x40 gives (32, 30, 0).
        return new Vector2(sizeX * 0.5f, sizeY - 10);
    }

    public Vector3 GetRespawnPos()
    {
        // (0, 0, 0) when the level has no magenta pixel and SetRespawnPos was never called.
        return respawnPos;
    }

    public void SetRespawnPos(Vector3 r)
    {
        respawnPos = r;
    }

    /// <summary>
    /// Scans straight down from the cell under pos, that cell included, to row 0. Returns true at
    /// the first solid or platform block.
    /// </summary>
    public bool IsAboveGround(Vector2 pos)
    {

        int x = (int)(pos.x + 0.5f);
        int y = (int)(pos.y + 0.5f);
        for (; IsLegal(x, y); y--)
        {
            if (GetSolidBlock(x, y) || BlockIsPlatform(x, y))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The cell must be in the map and not solid, with a solid or platform block at or below it; a
    /// platform cell qualifies on its own.
    /// </summary>
    public bool IsValidHubStartLocation(Vector2 location)
    {

        int x = (int)(location.x + 0.5f);
        int y = (int)(location.y + 0.5f);
        if (!IsLegal(x, y) || GetSolidBlock(x, y) || !IsAboveGround(location))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Adds at most one shaker per block and skips empty cells.
    /// </summary>
    public void GiveBlockShake(int x, int y, float intensity)
    {
        if (blocks[y, x] && !blocks[y, x].GetComponent<ShakeBlockScript>())
        {
            ShakeBlockScript shaker = blocks[y, x].AddComponent<ShakeBlockScript>();
            shaker.intensity = intensity;
        }
    }

    /// <summary>
    /// Adds a ShakeBlockScript to each printed foreground block, and to background blocks when they
    /// were built, without checking for an existing one.
    /// </summary>
    public void ShakeEverything()
    {
        foreach (GameObject block in blocks)
        {
            if (block)
            {
                block.AddComponent<ShakeBlockScript>();
            }
        }
        if (blocksBG!=null)
        {
            foreach (GameObject blockBG in blocksBG)
            {
                if (blockBG)
                {
                    blockBG.AddComponent<ShakeBlockScript>();
                }
            }
        }

    }

    /// <summary>
    /// Filled in place by the ray casts, so callers must pass an existing instance. In SightRayCast
    /// and ShotRayCast, hitBlockX/Y are written only when the cast returns false; TeleRayCast
    /// writes them on every step.
    /// </summary>
    public class RayInfo
    {
        public float distance;
        public Vector2 hitPoint;
        public int hitSide;
        public int hitBlockX;
        public int hitBlockY;
    }
}
