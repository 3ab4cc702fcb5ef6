/*
 * Builds and runs one grid level of tiles and objects. Load reads a data tree, destroys the
 * previous tiles and objects through CleanLayer, and lays tiles out row by row with each row
 * shifted sideways. It then creates objects on top of the tiles and links teleport pairs, and Save
 * writes the grid back in the same key layout. Two object registries are kept in step: a per-cell
 * list grid for position queries and a flat list used for stepping and cleanup. Update drives a
 * fixed 1.8 second step that moves every moving object. InvertTile turns Base tiles into Target
 * tiles, and once CheckPassLayer finds no Base tile left, one edge color tile becomes a door.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Alpha;

public class Level : ActionWrapper
{
    /// <summary>
    /// Grid dimensions. CleanLayer still reads the old values to find what to destroy, so Load must
    /// not change them before calling it.
    /// </summary>
    public int RowCount;
    public int ColCount;
    public Color TargetColor;
    public Color BaseColor;
    /// <summary>
    /// Indexed [row, column]. Load fills every cell, and SetPitfall and ActivateLift swap entries
    /// in place.
    /// </summary>
    public AbstractTile[,] Tiles;
    /// <summary>
    /// One list per cell holding the objects standing there. The entries are the same instances
    /// held in ObjectsList, and RemoveObject only touches these cell lists.
    /// </summary>
    protected List<AbstractObject>[,] Objects;
    public List<AbstractObject> ObjectsList;
    /// <summary>
    /// Teleport link data as Load read it, kept so Save can write it back.
    /// </summary>
    protected DataTreeNode _teleports;
    public bool isStore = false;

    /// <summary>
    /// Set once the last Base tile is gone. It stops CheckPassLayer from placing a second door and
    /// is saved as Passed.
    /// </summary>
    protected bool isPassed = false;
    /// <summary>
    /// Seconds accumulated toward the next 1.8 second step. Update keeps the remainder instead of
    /// resetting it.
    /// </summary>
    protected float _stepTime;
    
    /// <summary>
    /// Read from Player.Row and Player.Col, with -1 when absent.
    /// </summary>
    public int StartPlayerRow;
    public int StartPlayerCol;

    /// <summary>
    /// A cell counts as empty when its list holds no non-null object. Out-of-range coordinates and
    /// a level not yet loaded both report false, so callers need no separate bounds check.
    /// </summary>
    public Boolean IsEmptyTile(int row, int col)
    {
        if(Objects != null && row < RowCount && row > -1 && col < ColCount && col > -1)
        {
            foreach (AbstractObject obj in Objects[row, col])
            {
                if (obj != null)
                    return false;
            }
        }
        else 
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// In range this returns the live cell list, so changes made by the caller alter the level. Out
    /// of range it returns a fresh empty list that is stored nowhere.
    /// </summary>
    public List<AbstractObject> GetObjectList(int row, int col)
    {
        if (Objects != null && row < RowCount && row > -1 && col < ColCount && col > -1)
        {
            return Objects[row, col];
        }
        return new List<AbstractObject>();
    }

    /// <summary>
    /// Filters the cell by ObjectType into a new list. An out-of-range cell yields an empty list,
    /// never null, which lets Load's teleport linking skip bad coordinates by count alone.
    /// </summary>
    public List<AbstractObject> GetObjByType(int row, int col, AbstractObject.ObjectType type)
    {
        if (Objects != null && row < RowCount && row > -1 && col < ColCount && col > -1)
        {
            return Objects[row, col].FindAll(x => {
                return x.Type == type;
            });
        }
        return new List<AbstractObject>();
    }

    /// <summary>
    /// Works like GetObjByType but matches by runtime class, so any object deriving from Bot is
    /// returned whatever its ObjectType value.
    /// </summary>
    public List<AbstractObject> GetBotList(int row, int col)
    {
        if (Objects != null && row < RowCount && row > -1 && col < ColCount && col > -1)
        {
            return Objects[row, col].FindAll(x =>
            {
                return x is Bot;
            });
        }
        return new List<AbstractObject>();
    }

    /// <summary>
    /// Ignores out-of-range cells and objects already in that cell, so adding the same object twice
    /// leaves one entry.
    /// </summary>
    public void AddObject(int row, int col, AbstractObject obj)
    {
        if (Objects != null && row < RowCount && row > -1 && col < ColCount && col > -1 && !Objects[row, col].Contains(obj))
        {
            Objects[row, col].Add(obj);
        }
    }

    /// <summary>
    /// Removes the object only from the cell list; ObjectsList keeps it.
    /// </summary>
    public void RemoveObject(int row, int col, AbstractObject obj)
    {
        if (Objects != null && row >= 0 && row < RowCount && col >= 0 && col < ColCount)
        {
            Objects[row, col].Remove(obj);
        }
    }

    /// <summary>
    /// Serializes dimensions, colors, flags and the grid. Cells holds one node per row, each
    /// holding one node per column with a Tile entry and numbered Object entries.
    /// </summary>
    public DataTree Save()
    {
        DataTree newData = new DataTree();
        newData.SetInt32("RowCount", RowCount);
        newData.SetInt32("ColCount", ColCount);
        // Each color is four space-separated floats in invariant culture, the exact form Load
        // splits and parses back. The fixed culture keeps the decimal separator from clashing with
        // the separators between values.
        newData.SetString("TargetColor", string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", TargetColor.r, TargetColor.g, TargetColor.b, TargetColor.a));
        newData.SetString("BaseColor", string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", BaseColor.r, BaseColor.g, BaseColor.b, BaseColor.a));
        newData.SetBoolean("Passed", isPassed);
        newData.SetBoolean("IsStore", isStore);

        DataTree cells = new DataTree();
        newData.SetNode("Cells", cells);

        for (int i = 0; i < RowCount; i++)
        {
            DataTree row = new DataTree();
            cells.SetNode("" + i, row);
            for (int j = 0; j < ColCount; j++)
            {
                DataTree cell = new DataTree();
                row.SetNode("" + j, cell);
                cell.SetInt32("Tile", (int)Tiles[i, j].Type);
                // k counts only non-null objects, so Object indices stay contiguous from 0 even if
                // the cell list contains nulls. For a cell holding a coin and a teleport, this
                // writes Object.0 and Object.1.
                int k = 0;
                foreach (var obj in Objects[i, j])
                {
                    if (obj != null)
                    {
                        cell.SetInt32(string.Format("Object.{0}", k), (int)obj.Type);
                        k++;
                    }
                }
            }
        }
        // Writes back the node Load found. For a level loaded without teleports this is null.
        newData.SetNode("Teleports", _teleports);

        return newData;
    }

    /// <summary>
    /// Rebuilds the whole level from data. The grid arrays are reallocated after CleanLayer, and
    /// each cell's tile is created before its objects because CreateObject positions objects from
    /// the tile's center.
    /// </summary>
    public virtual void Load(DataTreeNode _data)
    {
        // Must run first, because it walks the previous RowCount, ColCount and ObjectsList, which
        // the following lines overwrite. On the first load both counts are 0 and ObjectsList is
        // null, so it does nothing.
        CleanLayer();

        RowCount = _data.GetInt32("RowCount", 0);
        ColCount = _data.GetInt32("ColCount", 0);
        StartPlayerRow = _data.GetInt32("Player.Row", -1);
        StartPlayerCol = _data.GetInt32("Player.Col", -1);
        Tiles = new AbstractTile[RowCount, ColCount];
        Objects = new List<AbstractObject>[RowCount, ColCount];
        ObjectsList = new List<AbstractObject>();
        // Falls back to the current isStore value when the key is absent.
        isStore = _data.GetBoolean("IsStore", isStore);

        // A missing color key gets a random tile color formatted the same way, so the split and
        // parse below handle both cases. The two colors are drawn independently.
        Color rndTileColor = ColorHelper.GetRandomTileColor();
        string tempColorStr = _data.GetString("TargetColor", (rndTileColor.r).ToString(CultureInfo.InvariantCulture) + " " + (rndTileColor.g).ToString(CultureInfo.InvariantCulture) + " " + (rndTileColor.b).ToString(CultureInfo.InvariantCulture) + " " + (rndTileColor.a).ToString(CultureInfo.InvariantCulture));
        string[] tempColor = tempColorStr.Split(' ');
        TargetColor = new Color(float.Parse(tempColor[0], CultureInfo.InvariantCulture), float.Parse(tempColor[1], CultureInfo.InvariantCulture), float.Parse(tempColor[2], CultureInfo.InvariantCulture), float.Parse(tempColor[3], CultureInfo.InvariantCulture));
        rndTileColor = ColorHelper.GetRandomTileColor();
        tempColorStr = _data.GetString("BaseColor", (rndTileColor.r).ToString(CultureInfo.InvariantCulture) + " " + (rndTileColor.g).ToString(CultureInfo.InvariantCulture) + " " + (rndTileColor.b).ToString(CultureInfo.InvariantCulture) + " " + (rndTileColor.a).ToString(CultureInfo.InvariantCulture));
        tempColor = tempColorStr.Split(' ');
        BaseColor = new Color(float.Parse(tempColor[0], CultureInfo.InvariantCulture), float.Parse(tempColor[1], CultureInfo.InvariantCulture), float.Parse(tempColor[2], CultureInfo.InvariantCulture), float.Parse(tempColor[3], CultureInfo.InvariantCulture));

        DataTreeNode cells = _data.GetNode("Cells", false);

        Rect screenExtents = SceneController.Instance.tk2dCamera.ScreenExtents;
        // Centers the grid horizontally. The width is ColCount tiles plus the sideways shift of
        // half the rows, using integer division. With TileWidth 100, ColCount 4, RowCount 5 and
        // DeltaX 20, this gives (400 + 2 * 20) / 2 = 220 left of the screen center.
        float xPos = (Help.ScreenCenter.x - (GamePlay.Instance.TileWidth * ColCount + (RowCount / 2) * GamePlay.Instance.DeltaX) / 2);
        float yPos = 400;
        // The starting level moves the whole grid one more tile to the left.
        if (GameData.Instance.CurrentLevel == Help.START_LEVEL)
        {
            xPos -= GamePlay.Instance.TileWidth;
        }
        float posX = xPos;
        float posY = yPos;
        for (int i = 0; i < RowCount; i++)
        {
            for (int j = 0; j < ColCount; j++)
            {
                // Each cell list is created here, so a cell's list exists only once its loop
                // iteration has run.
                Objects[i, j] = new List<AbstractObject>();
                // Cells are read through row.col.Tile paths, and a missing tile value reads as 0
                // before the cast.
                AbstractTile.TileType tileType = (AbstractTile.TileType)cells.GetInt32(i + "." + j + ".Tile", 0);
                AbstractTile tile = CreateTile(tileType, i, j);
                // Tiles sit at +0.21 past the cell's character depth, most objects at +0.11 and
                // characters at the base value. This gives a fixed depth order within each cell.
                tile.gameObject.transform.position = new Vector3(posX, posY, Help.GetCharacterPositionZ(i, j) + 0.21f);
                Tiles[i, j] = tile;

                DataTreeNode obj = cells.GetNode(i + "." + j + ".Object", false);
                if(obj != null)
                {
                    // Each child k of the Object node holds one object type, and None entries are
                    // skipped.
                    int l = obj.Count();
                    for (int k = 0; k < l; k++)
                    {
                        AbstractObject.ObjectType type = (AbstractObject.ObjectType)obj.GetInt32(k.ToString(), 0);
                        if (type != AbstractObject.ObjectType.None)
                        {
                            CreateObject(type, i, j);
                        }
                    }
                }
                posX += GamePlay.Instance.TileWidth;
            }
            // Each new row starts one more DeltaX to the right of xPos and one TileHeight further
            // along y, so the second row starts at xPos + DeltaX and the third at xPos + 2 *
            // DeltaX.
            posX = xPos + GamePlay.Instance.DeltaX * (i + 1);
            posY += GamePlay.Instance.TileHeight;
        }
        isPassed = _data.GetBoolean("Passed", false);
        // Each teleport entry gives a cell and, as Target, the index of another entry. The link
        // runs one way from entry i to its target, and it is made only when each of the two cells
        // holds exactly one Teleport object. Coordinates of -1 give empty lists and are skipped.
        _teleports = _data.GetNode("Teleports", false);
        if(_teleports != null)
        {
            for (int i = 0; i < _teleports.Count(); i++)
            {
                int _row1 = _teleports.GetInt32(i + ".Row", -1);
                int _col1 = _teleports.GetInt32(i + ".Col", -1);
                int _target = _teleports.GetInt32(i + ".Target", -1);
                int _row2 = _teleports.GetInt32(_target + ".Row", -1);
                int _col2 = _teleports.GetInt32(_target + ".Col", -1);
                List<AbstractObject> from = GetObjByType(_row1, _col1, AbstractObject.ObjectType.Teleport);
                if (from != null && from.Count == 1)
                {
                    List<AbstractObject> to = GetObjByType(_row2, _col2, AbstractObject.ObjectType.Teleport);
                    if(to != null && to.Count == 1)
                    {
                        (from[0] as Teleport).SetTargetTeleport(to[0] as Teleport);
                    }
                }
            }
        }
        // Store levels offer the piggy purchase until the player owns it.
        if (isStore && !GameData.Instance.HasPiggy)
        {
            GeneratePiggyButton();
        }
    }

    /// <summary>
    /// Creates the offer button and a pig sprite as children of the level, so destroying the level
    /// destroys them too. Pressing the button opens the purchase dialog. Only a positive result
    /// fades both out over 0.1 seconds and grants the piggy; any other result leaves them in place.
    /// </summary>
    protected void GeneratePiggyButton()
    {
        DialogButton btn = new GameObject("piggyButton").AddComponent<DialogButton>();
        btn.FontSize = 50;
        btn.Load("MORE GOLD", DialogButton.Type.Simple, "button_blue");
        btn.transform.parent = transform;
        Rect screenExtents = SceneController.Instance.tk2dCamera.ScreenExtents;
        btn.Position = new Vector3(screenExtents.center.x, screenExtents.y + 850, -31);

        KSprite pig = new GameObject("piggy").AddComponent<KSprite>();
        pig.transform.parent = transform;
        pig.Load("Atlases/Objects Data/Objects", "pig");
        // The pig is offset from the button's position by half the button's width and height in
        // the negative direction, with z one less than the button.
        pig.Position = btn.Position - new Vector3(btn.Size.x / 2, btn.Size.y / 2, 1);

        DialogHandler onClose = result =>
        {
            if (result == DialogResult.Positive)
            {
                btn.RunAction(new ActionOpacityTo(0,0.1f));
                pig.RunAction(new ActionOpacityTo(0, 0.1f));
                Help.GivePiggy();
            }
        };
        btn.OnPressed += (sender, e) =>
        {
            var dialog = PurchaseDialog.CreatePiggyOffer(Help.IsPiggyOnSale(), onClose);
            SceneController.Instance.DialogsPool.ShowDialog(dialog);
        };
    }

    /// <summary>
    /// Destroys the game objects of the current tiles and of every object in ObjectsList. It does
    /// not clear the arrays or lists, which Load replaces afterward.
    /// </summary>
    protected void CleanLayer()
    {
        for (int i = 0; i < RowCount; i++)
        {
            for (int j = 0; j < ColCount; j++)
            {
                Destroy(Tiles[i, j].gameObject);
            }
        }
        if (ObjectsList != null)
        {
            foreach (var obj in ObjectsList)
            {
                Destroy(obj.gameObject);
            }
        }
    }

    /// <summary>
    /// Maps a tile type to its factory. The four cannon types share one factory that stores the
    /// type, and any type not listed returns null.
    /// </summary>
    protected AbstractTile CreateTile(AbstractTile.TileType type, int i = -1, int j = -1)
    {
        switch (type)
        {
            case AbstractTile.TileType.Empty:
                return CreateEmptyTile();
            case AbstractTile.TileType.Door:
                return CreateDoorTile(i, j);
            case AbstractTile.TileType.Pitfall:
                return CreatePitfallTile();
            case AbstractTile.TileType.CannonUp:
            case AbstractTile.TileType.CannonDown:
            case AbstractTile.TileType.CannonLeft:
            case AbstractTile.TileType.CannonRight:
                return CreateCannonTile(type, i, j);
            case AbstractTile.TileType.Base:
            case AbstractTile.TileType.Target:
                return CreateColorTile(type, i, j);
            default:
                return null;
        }
    }

    /// <summary>
    /// Common setup for every tile: a new child game object with the component added, and tile size
    /// and angle taken from GamePlay. The type-specific caller then sets the color and calls Load.
    /// </summary>
    protected TileType CreateTile<TileType>() where TileType : AbstractTile
    {
        GameObject tileObj = new GameObject();
        tileObj.transform.SetParent(transform);
        TileType result = tileObj.AddComponent<TileType>();
        result.width = GamePlay.Instance.TileWidth;
        result.height = GamePlay.Instance.TileHeight;
        result.angle = GamePlay.Instance.TileAngle;
        return result;
    }

    protected  AbstractTile CreateEmptyTile()
    {
        EmptyTile tile = CreateTile<EmptyTile>();
        tile.name = "empty_tile";
        tile.color = Palette.LightGray;
        tile.Load();
        return tile;
    }

    /// <summary>
    /// Doors take TargetColor. On store levels the door is always dark, whatever isDark says.
    /// </summary>
    protected AbstractTile CreateDoorTile(int row, int col, bool isDark = false)
    {
        DoorTile tile = CreateTile<DoorTile>();
        tile.name = "lift_tile";
        tile.color = TargetColor;
        tile.Row = row;
        tile.Column = col;
        tile.isDarkDoor = isDark;
        if (isStore)
        {
            tile.isDarkDoor = true;
        }
        tile.Load();
        return tile;
    }

    protected AbstractTile CreatePitfallTile()
    {
        PitfallTile tile = CreateTile<PitfallTile>();
        tile.name = "pitfall_tile";
        tile.Load();
        return tile;
    }

    protected AbstractTile CreateCannonTile(AbstractTile.TileType type, int i, int j)
    {
        CannonTile tile = CreateTile<CannonTile>();
        tile.name = "cannon_tile";
        tile.Type = type;
        tile.color = Palette.Gray;
        tile.Row = i;
        tile.Column = j;
        tile.Load();
        return tile;
    }

    /// <summary>
    /// Base tiles take BaseColor and Target tiles take TargetColor. InvertTile later changes type
    /// and color together to keep this pairing.
    /// </summary>
    protected AbstractTile CreateColorTile( AbstractTile.TileType type, int i, int j)
    {
        ColorTile tile = CreateTile<ColorTile>();
        tile.name = "color_tile";
        tile.Type = type;
        if (type == AbstractTile.TileType.Base)
        {
            tile.color = BaseColor;
        }
        else
        {
            tile.color = TargetColor;
        }
        tile.Load();
        return tile;
    }

    /// <summary>
    /// Creates the object for a type and places it relative to the center of the tile already in
    /// Tiles[row, col], 15 higher in y. It then registers the object in both the cell list and
    /// ObjectsList. Unlisted types, and addon collectables with no active addon, create nothing.
    /// </summary>
    protected void CreateObject(AbstractObject.ObjectType type, int row, int col)
    {
        AbstractObject obj = null;
        float posX = Tiles[row, col].CenterPos().x;
        float posY = Tiles[row, col].CenterPos().y + 15;
        float posZ = Help.GetCharacterPositionZ(row, col) + 0.11f;
        switch (type)
        {
            case AbstractObject.ObjectType.Bot:
                // Characters are instantiated at the +0.11 depth, but posZ is then reset so their
                // final position below uses the cell's base character depth.
                obj = (AbstractObject)Instantiate(Resources.Load<Bot>("Prefabs/Bot"), new Vector3(posX, posY, posZ), Quaternion.identity);
                posZ = Help.GetCharacterPositionZ(row, col);
                break;
            case AbstractObject.ObjectType.DiagonalBot:
                obj = (AbstractObject)Instantiate(Resources.Load<Bot>("Prefabs/DiagonalBot"), new Vector3(posX, posY, posZ), Quaternion.identity);
                posZ = Help.GetCharacterPositionZ(row, col);
                break;
            case AbstractObject.ObjectType.PainterBot:
                obj = (AbstractObject)Instantiate(Resources.Load<Bot>("Prefabs/PainterBot"), new Vector3(posX, posY, posZ), Quaternion.identity);
                posZ = Help.GetCharacterPositionZ(row, col);
                break;
            case AbstractObject.ObjectType.Princess:
                obj = (AbstractObject)Instantiate(Resources.Load<Princess>("Prefabs/Princess"), new Vector3(posX, posY, posZ), Quaternion.identity);
                posZ = Help.GetCharacterPositionZ(row, col);
                break;
            case AbstractObject.ObjectType.Coin:
                obj = new GameObject("coin").AddComponent<Coin>();
                break;
            case AbstractObject.ObjectType.AddonCollectableObject:
                if (SceneController.Instance.ActiveAddon == null)
                    return;
                // With an addon active, this continues into the booster handling below.
                goto case AbstractObject.ObjectType.Heart;
            case AbstractObject.ObjectType.Heart:
            case AbstractObject.ObjectType.Sword:
            case AbstractObject.ObjectType.Trap:
            case AbstractObject.ObjectType.Bomb:
            case AbstractObject.ObjectType.Rainbow:
            case AbstractObject.ObjectType.SafeZone:
            case AbstractObject.ObjectType.FreezBomb:
                // On store levels, boosters become purchasable items priced at 10. The one at row
                // 2, column 0 is offered for a like instead while the game is not yet liked.
                if (isStore)
                {
                    int price = 10;
                    if (!GameData.Instance.IsLiked && row == 2 && col == 0)
                    {
                        obj = new GameObject("booster").AddComponent<BoosterForLike>();
                    }
                    else
                    {
                        obj = new GameObject("booster").AddComponent<BoosterForCoin>();
                    }
                    (obj as StoreBooster).Load(type, price);
                }
                else
                {
                    obj = new GameObject("booster").AddComponent<CollectableBooster>();
                    (obj as CollectableBooster).Load(type);
                }
                break;
            case AbstractObject.ObjectType.ActivatedTrap:
                // The trap is placed already activated, and the 15 subtracted from y puts it back
                // at the tile's center y.
                obj = new GameObject("trap").AddComponent<Trap>();
                (obj as Trap).Activate();
                posY -= 15;
                break;
            case AbstractObject.ObjectType.Spikes:
                obj = new GameObject("spikes").AddComponent<Spikes>();
                break;
            case AbstractObject.ObjectType.ActivatedSafeZone:
                obj = new GameObject("safe_zone").AddComponent<SafeZone>();
                // The zone shifts by half a DeltaX. In y, with TileHeight 60 the offset from the
                // tile center becomes 15 - (30 - 13) = -2.
                posX -= GamePlay.Instance.DeltaX / 2;
                posY -= (GamePlay.Instance.TileHeight / 2) - 13;
                break;
            case AbstractObject.ObjectType.ButtonTrap:
                obj = new GameObject("button_trap").AddComponent<ButtonTrap>();
                posX -= 2;
                posY -= 15;
                break;
            case AbstractObject.ObjectType.Crack:
            case AbstractObject.ObjectType.SteppedCrack:
                obj = new GameObject("crack").AddComponent<Crack>();
                posX -= 4;
                posY -= 10;
                break;
            case AbstractObject.ObjectType.Teleport:
                obj = new GameObject("teleport").AddComponent<Teleport>();
                posX -= 2;
                posY -= 10;
                break;
            case AbstractObject.ObjectType.Portal:
            case AbstractObject.ObjectType.PortalActive:
            case AbstractObject.ObjectType.PortalUsed:
                obj = new GameObject("portal").AddComponent<Portal>();
                (obj as Portal).Load(type);
                break;
            default:
                return;
        }
        // Both registries get the object, and CleanLayer later destroys it through ObjectsList.
        obj.Position = new Vector3(posX, posY, posZ);
        obj.transform.parent = transform;
        obj.Row = row;
        obj.Column = col;
        AddObject(row, col, obj);
        ObjectsList.Add(obj);
    }

    /// <summary>
    /// Turns a Base color tile into a Target tile and recolors it. Target tiles, non-color tiles
    /// and every tile on store levels are left alone, so the change is one-way. Row and column must
    /// lie inside the grid.
    /// </summary>
    public void InvertTile(int row, int col)
    {
        // This store check guards the whole if statement that follows.
        if(!isStore)
        if (Tiles[row, col] is ColorTile)
        {
            ColorTile targetTile = Tiles[row, col] as ColorTile;
            if (targetTile.Type == AbstractTile.TileType.Base)
            {
                targetTile.Type = AbstractTile.TileType.Target;
                targetTile.SetColor(TargetColor);
            }
        }
    }

    /// <summary>
    /// Replaces a tile with a black pitfall by crossfading the two over 0.6 seconds. For the first
    /// 0.2 seconds Tiles[row, col] still points at the old tile; then the entry is swapped and the
    /// old tile's game object is destroyed.
    /// </summary>
    public void SetPitfall(int row, int col)
    {
        Vector3 pos = Tiles[row, col].Position;
        AbstractTile tile = CreatePitfallTile();
        tile.Position = pos;
        tile.Color = new Color(0, 0, 0, 1);
        Tiles[row, col].RunAction(new ActionOpacityTo(0,0.6f));
        tile.RunAction(new ActionOpacityTo(1, 0.6f));
        // The ActionDestroy argument is evaluated now, when the sequence is built, so it targets
        // the old tile even though the callback before it has already replaced the entry.
        RunAction(new ActionSequence(new ActionDelay(0.2f),new ActionCallFunc((x)=> {
            Tiles[row, col] = tile;
        }),new ActionDestroy(Tiles[row, col].gameObject)));
    }

    /// <summary>
    /// Time counts only while the game is not frozen. Subtracting 1.8 keeps any overshoot: with
    /// _stepTime at 1.7 and a 0.2 second frame, a step fires and 0.1 carries over. A tick that
    /// falls during pause is used up without a step.
    /// </summary>
    public virtual void Update()
    {
        if (!GamePlay.Instance.IsFreezed)
        {
            _stepTime += Time.deltaTime;
            if (_stepTime >= 1.8f)
            {
                _stepTime -= 1.8f;
                if(!GamePlay.Instance.OnPause)
                    MakeStep();
            }
        }
    }

    /// <summary>
    /// Asks every MovingObject in ObjectsList to move once per step and ignores other objects.
    /// </summary>
    public virtual void MakeStep()
    {
        foreach (var obj in ObjectsList)
            if (obj is MovingObject)
                (obj as MovingObject).Move();
    }

    /// <summary>
    /// The layer counts as passed once no Base color tile remains, and the first Base tile found
    /// ends the check. isPassed makes the door activation happen only once per load.
    /// </summary>
    public void CheckPassLayer()
    {
        if (!isPassed)
        {
            for (int i = 0; i < RowCount; i++)
            {
                for (int j = 0; j < ColCount; j++)
                {
                    // The as cast yields null for non-color tiles, and Unity's bool conversion
                    // treats that as false.
                    ColorTile tile = Tiles[i, j] as ColorTile;
                    if (tile && tile.Type == AbstractTile.TileType.Base)
                    {
                        return;
                    }
                }
            }
            isPassed = true;
            ActivateLift();
        }
    }

    /// <summary>
    /// Picks a random color tile to turn into a door. Each column is scanned from the last row
    /// index back. A tile qualifies when it is in the last row, or when the required cells at
    /// higher row indices are EmptyTiles. The first pass also requires no objects on the tile; if
    /// nothing qualifies, the scan repeats without that requirement, and if still nothing qualifies
    /// no door appears.
    /// </summary>
    protected virtual void ActivateLift()
    {
        var endablePos = new List<KeyValuePair<int, int>>();
        for (int j = 0; j < ColCount; j++)
        {
            for (int i = RowCount - 1; i >= 0; i--)
            {
                if (Tiles[i, j] is ColorTile)
                {
                    // Example with RowCount 4: a color tile at row 2, column 1 qualifies only if
                    // Tiles[3, 1] and Tiles[3, 0] are EmptyTiles. At row 1 it needs Tiles[2, 1],
                    // Tiles[3, 1] and Tiles[2, 0] empty, and in column 0 the diagonal cell is not
                    // checked.
                    if (i == RowCount - 1 ||
                        (i == RowCount - 2 &&
                         Tiles[i + 1, j] is EmptyTile &&
                         (j == 0 || Tiles[i + 1, j - 1] is EmptyTile))
                        ||
                        (i < RowCount - 2 &&
                         Tiles[i + 1, j] is EmptyTile &&
                         Tiles[i + 2, j] is EmptyTile &&
                         (j == 0 || Tiles[i + 1, j - 1] is EmptyTile)))
                    {
                        if(IsEmptyTile(i,j))
                        endablePos.Add(new KeyValuePair<int, int>(i, j));
                    }
                }
            }
        }
        if (endablePos.Count == 0)
        {
            for (int j = 0; j < ColCount; j++)
            {
                for (int i = RowCount - 1; i >= 0; i--)
                {
                    if (Tiles[i, j] is ColorTile)
                    {
                        if (i == RowCount - 1 ||
                            (i == RowCount - 2 &&
                             Tiles[i + 1, j] is EmptyTile &&
                             (j == 0 || Tiles[i + 1, j - 1] is EmptyTile))
                            ||
                            (i < RowCount - 2 &&
                             Tiles[i + 1, j] is EmptyTile &&
                             Tiles[i + 2, j] is EmptyTile &&
                             (j == 0 || Tiles[i + 1, j - 1] is EmptyTile)))
                        {
                            endablePos.Add(new KeyValuePair<int, int>(i, j));
                        }
                    }
                }
            }
        }

       

        if (endablePos.Count == 0)
            return;
        KeyValuePair<int, int> pos = endablePos[UnityEngine.Random.Range(0, endablePos.Count)];
        int row = pos.Key;
        int col = pos.Value;

        // The door keeps the replaced tile's position, and its appear animation runs as a
        // coroutine on the level.
        Vector3 oldPosition = Tiles[row, col].Position;
        Destroy(Tiles[row, col].gameObject);
        Tiles[row, col] = CreateTile(AbstractTile.TileType.Door, row, col);
        Tiles[row, col].Position = oldPosition;
        StartCoroutine((Tiles[row, col] as DoorTile).AppearAnimation());
    }

    /// <summary>
    /// Finds the furthest cell reachable in a straight line from the start before an EmptyTile or
    /// the grid edge. Diagonal directions collapse to Left or Right. Left scans toward higher
    /// column indices and Right toward lower ones. Example: moving Down from (1, 2) with RowCount 4
    /// and Tiles[3, 2] empty visits rows 1 and 2 and returns (2, 2).
    /// </summary>
    public KeyValuePair<int, int> GetLastTile(Direction direction, int startRow, int startColumn)
    {
        int lastRow = 0;
        int lastCol = 0;
        switch (direction)
        {
            case Direction.DownLeft:
                direction = Direction.Left;
                break;
            case Direction.DownRight:
                direction = Direction.Right;
                break;
            case Direction.UpLeft:
                direction = Direction.Left;
                break;
            case Direction.UpRight:
                direction = Direction.Right;
                break;

        }
        {
            switch (direction)
            {
                case Direction.Down:
                    lastCol = startColumn;
                    for (int i = startRow; i < RowCount; i++)
                    {
                        if (Tiles[i, startColumn] is EmptyTile)
                            break;
                        lastRow = i;
                    }
                    break;
                case Direction.Up:
                    lastCol = startColumn;
                    for (int i = startRow; i >= 0; i--)
                    {
                        if (Tiles[i, startColumn] is EmptyTile)
                            break;
                        lastRow = i;
                    }
                    break;
                case Direction.Left:
                    lastRow = startRow;
                    for (int i = startColumn; i < ColCount; i++)
                    {
                        if (Tiles[startRow, i] is EmptyTile)
                            break;
                        lastCol = i;
                    }
                    break;
                case Direction.Right:
                    lastRow = startRow;
                    for (int i = startColumn; i >= 0; i--)
                    {
                        if (Tiles[startRow, i] is EmptyTile)
                            break;
                        lastCol = i;
                    }
                    break;
            }
        }
        // The start cell counts as reached, so a scan that cannot leave it reports (-1, -1).
        if (lastRow == startRow && lastCol == startColumn)
            return new KeyValuePair<int,int>(-1, -1);
        return new KeyValuePair<int, int>(lastRow, lastCol);
    }
    
    /// <summary>
    /// Collects Base and Target tiles that hold no objects and returns one at random, or (-1, -1)
    /// when there is none. Random.Range with integer bounds excludes the upper bound, so every
    /// drawn index is valid.
    /// </summary>
    public KeyValuePair<int, int> GetRandomEmptyTile()
    {
        var emptyTiles = new List<KeyValuePair<int, int>>();
        for(int i = 0; i < RowCount; i++)
        {
            for (int j = 0; j < ColCount; j++)
            {
                if(Tiles[i, j].Type == AbstractTile.TileType.Base ||
                    Tiles[i, j].Type == AbstractTile.TileType.Target)
                    if(IsEmptyTile(i,j))
                emptyTiles.Add(new KeyValuePair<int, int>(i,j));
            }
        }
        if (emptyTiles.Count == 0)
            return new KeyValuePair<int, int>(-1, -1);
        return emptyTiles[UnityEngine.Random.Range(0, emptyTiles.Count)];
    }
}
