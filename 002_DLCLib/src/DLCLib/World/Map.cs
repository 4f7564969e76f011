/*
 * Builds a playable level from a Tiled map and then draws and updates it each frame.
 * ConstructFromTiledMap walks the map's layers in order: collision layers become physics tiles,
 * tile layers become background, midground or foreground draw layers, and object layers become
 * parallax backdrops or props, NPCs, mobs, volumes and locators registered with the current scene.
 * Layers and objects whose properties mark them "unfinished" or "finished" are held in separate
 * lists instead of entering the scene, and the AddObjectsFrom and AddCollisionFrom methods later
 * swap one set in for the other. The MapState given at construction is checked by exact position,
 * so collected pickups and destroyed props are skipped and killed mobs and NPCs are spawned dead.
 * The Record methods feed new events back into that state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using TiledLib;
using Core;
using Microsoft.Xna.Framework.Graphics;
using DLCLib.Physics;
using DLCLib.Audio;
using DLCLib.World.Props;
using DLCLib.Character;
using DLCLib.Character.LFOD;
using DLCLib.Campaigns;

namespace DLCLib.World
{
    /// <summary>
    /// Holds the converted layers, the held-back unfinished and finished content, and the coin
    /// totals for one loaded map; it adds most content straight into
    /// SceneManager.Instance.CurrentScene, so that scene must exist before construction.
    /// </summary>
    public class Map
    {
        /// <summary>
        /// Side length of one map tile in world meters, used for every grid-to-world conversion
        /// below; for example a map 100 tiles wide is 100 * 0.5 = 50 meters wide.
        /// </summary>
        public static float TILE_SIZE_IN_METERS = 0.5f;

        /// <summary>
        /// Tile layers always drawn, split by depth against backgroundLayerDepth and
        /// foregroundLayerDepth; the unfinished and finished lists beside them are drawn only when
        /// a Draw call asks for them.
        /// </summary>
        protected List<TileLayer> backgroundLayers;
        protected List<TileLayer> unfinishedBackgroundLayers;
        protected List<TileLayer> finishedBackgroundLayers;

        protected List<TileLayer> midgroundLayers;
        protected List<TileLayer> unfinishedMidgroundLayers;
        protected List<TileLayer> finishedMidgroundLayers;

        protected List<TileLayer> foregroundLayers;
        protected List<TileLayer> unfinishedForegroundLayers;
        protected List<TileLayer> finishedForegroundLayers;
        
        /// <summary>
        /// Collision tiles from layers marked unfinished or finished; they are kept out of the
        /// physics manager until one of the AddCollisionFrom methods adds them.
        /// </summary>
        protected List<CollisionTile> unfinishedWorldCollisionTiles;
        protected List<CollisionTile> finishedWorldCollisionTiles;
        
        /// <summary>
        /// Entities from object layers marked finished or unfinished, held back until
        /// AddObjectsFromFinishedWorld or AddObjectsFromUnfinishedWorld puts them into the scene.
        /// </summary>
        protected List<Entity> finishedWorldEntities;
        protected List<Entity> unfinishedWorldEntities;

        /// <summary>
        /// Parallax backdrops, sorted by descending speed once all layers are read, so the fastest
        /// is drawn first.
        /// </summary>
        protected List<ParallaxLayer> backgroundParallaxLayers;

        /// <summary>
        /// Depths of the map's "background" and "foreground" layers, read before any layer is
        /// converted; AddTileLayer compares each tile layer's depth against them to pick its draw
        /// group.
        /// </summary>
        protected float backgroundLayerDepth;
        protected float foregroundLayerDepth;
        public float WidthInMeters { get { return widthInTiles * TILE_SIZE_IN_METERS; } }
        public float HeightInMeters { get { return heightInTiles * TILE_SIZE_IN_METERS; } }
        protected int widthInTiles;
        protected int heightInTiles;

        /// <summary>
        /// Coins placed per section number, counting every coin object whether or not it was
        /// already collected; the constructor creates keys 0 through 9 only, so lookups for other
        /// sections throw KeyNotFoundException.
        /// </summary>
        protected Dictionary<int, int> sectionCoinCount;
        public MapState MapState { get; set; }
        /// <summary>
        /// Total coin objects on the map, including already-collected ones, so it stays the same
        /// across reloads of the same map.
        /// </summary>
        public int TotalCoins { get; protected set; }

        /// <summary>
        /// When false, Update stops advancing the parallax layers, but DrawBackgroundParallaxLayers
        /// still draws them in their current state.
        /// </summary>
        public bool ParallaxEnabled { get; set; }

        public Map()
        {
            backgroundLayers = new List<TileLayer>();
            unfinishedBackgroundLayers = new List<TileLayer>();
            finishedBackgroundLayers = new List<TileLayer>();
            midgroundLayers = new List<TileLayer>();
            unfinishedMidgroundLayers = new List<TileLayer>();
            finishedMidgroundLayers = new List<TileLayer>();
            foregroundLayers = new List<TileLayer>();
            unfinishedForegroundLayers = new List<TileLayer>();
            finishedForegroundLayers = new List<TileLayer>();
            unfinishedWorldCollisionTiles = new List<CollisionTile>();
            finishedWorldCollisionTiles = new List<CollisionTile>();
            unfinishedWorldEntities = new List<Entity>();
            finishedWorldEntities = new List<Entity>();

            backgroundParallaxLayers = new List<ParallaxLayer>();

            sectionCoinCount = new Dictionary<int, int>();
            // Pre-seeds sections 0 through 9 with zero so AddCoinToScene can increment with the
            // indexer without first checking whether the key exists.
            for (int i = 0; i < 10; i++) sectionCoinCount.Add(i, 0);

            ParallaxEnabled = true;
        }

        public int GetSectionCoinCount(int section)
        {
            // Throws KeyNotFoundException for any section outside 0 through 9, since only those
            // keys exist.
            return sectionCoinCount[section];
        }

        /// <summary>
        /// Must run once per Map, because the layer lists and coin counts only grow and are never
        /// cleared. The mapState must be set first, because the object handlers read it while the
        /// layers are processed.
        /// </summary>
        public void ConstructFromTiledMap(TiledLib.Map tiledMap, MapState mapState)
        {
            this.MapState = mapState;

            widthInTiles = tiledMap.Width;
            heightInTiles = tiledMap.Height;

            // Both depths are read before the loop, because AddTileLayer classifies each layer
            // against them as soon as it meets it.
            backgroundLayerDepth = tiledMap.GetLayer("background").LayerDepth;
            foregroundLayerDepth = tiledMap.GetLayer("foreground").LayerDepth;
            
            foreach (Layer currentLayer in tiledMap.Layers)
            {
                long start = DLCScreenManager.Instance.Stopwatch.ElapsedMilliseconds;
                // The name test comes before the type tests, so any layer whose name contains
                // "collision" is treated as collision data and must be a tile layer for the cast
                // to succeed. Layers that match none of the three branches are ignored.
                if (currentLayer.Name.Contains("collision"))
                {
                    ConstructCollisionLayerFromTiledMap((TiledLib.TileLayer)currentLayer);
                    long time = DLCScreenManager.Instance.Stopwatch.ElapsedMilliseconds;
                }
                else if (currentLayer is TiledLib.TileLayer)
                {
                    AddTileLayer((TiledLib.TileLayer)currentLayer);
                    long time = DLCScreenManager.Instance.Stopwatch.ElapsedMilliseconds;
                }
                else if (currentLayer is TiledLib.MapObjectLayer)
                {
                    AddObjectLayer((TiledLib.MapObjectLayer)currentLayer);
                    long time = DLCScreenManager.Instance.Stopwatch.ElapsedMilliseconds;
                }
            }

            // Sorts by descending Speed: speeds 0.2, 0.8 and 0.5 end up ordered 0.8, 0.5, 0.2,
            // which is the order used for updating and drawing.
            backgroundParallaxLayers.Sort(delegate(ParallaxLayer l1, ParallaxLayer l2) {
                return l2.Speed.CompareTo(l1.Speed);
            });

            {
                // The player NPC is created after every layer, so it joins the NPC manager after
                // all map NPCs; the campaign's OnMapLoad then runs with the whole map already in
                // the scene.
                NPC player = new NPC("player");
                player.LoadContent();
                SceneManager.Instance.CurrentScene.NPCManager.AddNPC(player);
                CampaignManager.Instance.Campaign.OnMapLoad();
            }
        }

        /// <summary>
        /// Builds a parallax layer from an object layer's properties. Hidden layers and layers
        /// missing any of texture, spritesheet or speed are dropped without error.
        /// </summary>
        private void ConstructParallaxLayer(MapObjectLayer objectLayer)
        {
            if(objectLayer.Visible) {
                Property texture_prop = null;
                (objectLayer.Properties).TryGetValue("texture", out texture_prop);
                Property spritesheet_prop = null;
                (objectLayer.Properties).TryGetValue("spritesheet", out spritesheet_prop);
                Property speed_prop = null;
                (objectLayer.Properties).TryGetValue("speed", out speed_prop);
                Property day_prop=null;
                (objectLayer.Properties).TryGetValue("day", out day_prop);
                // Missing or unparsable day and night properties leave the flag false; a layer
                // with neither flag set is never drawn by DrawBackgroundParallaxLayers.
                bool dayEnabled = false;
                if (day_prop != null) bool.TryParse(day_prop.RawValue, out dayEnabled);
                Property night_prop=null;
                (objectLayer.Properties).TryGetValue("night", out night_prop);
                bool nightEnabled = false;
                if (night_prop != null) bool.TryParse(night_prop.RawValue, out nightEnabled);

                if (spritesheet_prop != null && texture_prop != null && speed_prop != null)
                {
                    // Speed is parsed with the invariant culture, so "0.5" always means one half;
                    // a malformed speed throws FormatException, unlike the day and night flags.
                    float baseSpeed = float.Parse(speed_prop.RawValue, CultureInfo.InvariantCulture);
                    ParallaxLayer layer = new ParallaxLayer(spritesheet_prop.RawValue, texture_prop.RawValue, baseSpeed); // NOTE i am using floating point here
                    layer.DayEnabled=dayEnabled;
                    layer.NightEnabled=nightEnabled;
                    layer.LoadContent();
                    backgroundParallaxLayers.Add(layer);
                }
            }
        }

        /// <summary>
        /// Converts one object layer. Every object on a layer shares that layer's finished and
        /// unfinished flags and its section number, and each object's Type string picks the
        /// handler, matched case-sensitively. Unknown types are skipped.
        /// </summary>
        private void AddObjectLayer(MapObjectLayer objectLayer)
        {
            Property unfinished = null;
            bool hasUnfinishedProperty = (objectLayer.Properties).TryGetValue("unfinished", out unfinished);
            Property finished = null;
            bool hasFinishedProperty = (objectLayer.Properties).TryGetValue("finished", out finished);

            // Both flags use bool.Parse, so a value other than true or false in either case throws
            // FormatException. When both flags are true, AddToScene gives unfinished precedence.
            bool isUnfinished = hasUnfinishedProperty && bool.Parse(unfinished.RawValue);
            bool isFinished = hasFinishedProperty && bool.Parse(finished.RawValue);

            // The flags are parsed before this check, so a malformed flag throws even on a
            // parallax layer that never uses it.
            if (objectLayer.Name.StartsWith("parallax_")) {
                ConstructParallaxLayer(objectLayer);
                return;
            }

            Scene scene = SceneManager.Instance.CurrentScene;

            Property section = null;
            bool hasSectionProperty = (objectLayer.Properties).TryGetValue("section", out section);
            // A missing or non-numeric section leaves -1, a key that sectionCoinCount does not
            // hold.
            int sectionNum = -1;
            if (hasSectionProperty) {
                bool success = int.TryParse(section.RawValue, out sectionNum);
                if (!success) sectionNum = -1;
            }

            foreach (MapObject mapObject in objectLayer.Objects)
            {
                // Object centers are converted from pixels to meters and then raised one tile; a
                // center at 3.0 m down becomes 2.5 m. This same pos is the key compared against
                // the MapState position sets, so recorded positions must match it exactly.
                Vector2 pos = new Vector2(mapObject.Bounds.Center.X * Units.MetersPerPixel, 
                                          mapObject.Bounds.Center.Y * Units.MetersPerPixel - Map.TILE_SIZE_IN_METERS);

                if (mapObject.Type.Equals("coin"))
                {
                    AddCoinToScene(scene, pos, sectionNum, isUnfinished, isFinished);
                }
                else if (mapObject.Type.Equals("npc"))
                {
                    Property npc_type;
                    bool hasType = mapObject.Properties.TryGetValue("type", out npc_type);

                    Property isStaticProp;
                    // isSolid and facingRight count as true only for the exact lowercase string
                    // "true".
                    bool isStatic = mapObject.Properties.TryGetValue("isSolid", out isStaticProp) && isStaticProp.RawValue.Equals("true");

                    Property facingRightProp;
                    bool hasFacingRight = mapObject.Properties.TryGetValue("facingRight", out facingRightProp);
                    bool facingRight = hasFacingRight && facingRightProp.RawValue.Equals("true");

                    NPC npc;
                    // Without a type property the object becomes a plain NPC. A type string
                    // outside the cases below throws, which aborts loading the map.
                    if (hasType)
                    {
                        switch (npc_type.RawValue)
                        {
                            case "TrollNPC":
                                npc = new TrollNPC(mapObject.Name);
                                break;
                            case "BadguyNPC":
                                npc = new BadguyNPC(mapObject.Name);
                                break;
                            case "ShopkeepNPC":
                                npc = new ShopkeepNPC(mapObject.Name);
                                break;
                            case "HorseNPC":
                                npc = new HorseNPC(mapObject.Name);
                                break;
                            case "BlacksmithNPC":
                                npc = new BlacksmithNPC(mapObject.Name);
                                break;
                            case "MidddleAgedManNPC":
                                npc = new MiddleAgedManNPC(mapObject.Name);
                                break;
                            case "GrooveNPC":
                                npc = new GrooveNPC(mapObject.Name);
                                break;
                            case "FetchNPC":
                                npc = new FetchNPC(mapObject.Name);
                                break;
                            case "ShopkeepBossNPC":
                                npc = new ShopkeepBossNPC(mapObject.Name);
                                break;
                            case "ComedianNPC":
                                npc = new ComedianNPC(mapObject.Name);
                                break;
                            case "DLCManNPC":
                                npc = new DLCManNPC(mapObject.Name);
                                break;
                            case "TownGuardNPC":
                                npc = new TownGuardNPC(mapObject.Name);
                                break;
                            default:
                                throw new Exception("NPC has unrecognized type specified: " + npc_type.RawValue);
                        }
                    }
                    else
                    {
                        npc = new NPC(mapObject.Name);
                    }

                    npc.LoadContent();
                    // Teleport sets the physics position, which SpawnNPC later reads both to
                    // respawn the NPC and to check the killed-positions set.
                    npc.Teleport(pos);
                    npc.FacingRight = facingRight;

                    AddToScene(npc, isUnfinished, isFinished);
                }
                else if (mapObject.Type.Equals("sign"))
                {
                    Property prop_message;
                    mapObject.Properties.TryGetValue("message", out prop_message);

                    // The message property is read without checking that it exists.
                    string message = prop_message.RawValue;
                    Signpost signpost = new Signpost(pos, message);
                    signpost.LoadContent();

                    AddToScene(signpost, isUnfinished, isFinished);
                }
                else if (mapObject.Type.Equals("dlcpack"))
                {
                    // A pack whose position is in CollectedPickupPositions is not created at all,
                    // so it stays gone after a reload.
                    if (!MapState.CollectedPickupPositions.Contains(pos))
                    {
                        DLCPackPickup dlcPackPickup = new DLCPackPickup(pos, mapObject.Name);
                        dlcPackPickup.LoadContent();

                        AddToScene(dlcPackPickup, isUnfinished, isFinished);
                    }
                }
                else if (mapObject.Type.Equals("bush"))
                {
                    if (!MapState.DestructiblePositions.Contains(pos))
                    {
                        Bush bush = new Bush(pos);
                        bush.LoadContent();

                        AddToScene(bush, isUnfinished, isFinished);
                    }
                }
                else if (mapObject.Type.Equals("vine"))
                {
                    // Vines are shifted down by a quarter of their height before the
                    // destroyed-position check, so the recorded position of a destroyed vine must
                    // be this shifted one.
                    pos += new Vector2(0f, Vine.SIZE.Y / 4f);
                    if (!MapState.DestructiblePositions.Contains(pos))
                    {
                        Vine vine = new Vine(pos);
                        vine.LoadContent();

                        AddToScene(vine, isUnfinished, isFinished);
                    }
                }
                else if (mapObject.Type.Equals("rock"))
                {
                    if (!MapState.DestructiblePositions.Contains(pos))
                    {
                        Rock rock = new Rock(pos);
                        rock.LoadContent();

                        AddToScene(rock, isUnfinished, isFinished);
                    }
                }
                else if (mapObject.Type.Equals("storecomputer"))
                {
                    StoreComputer storeComputer = new StoreComputer(pos);
                    storeComputer.LoadContent();

                    AddToScene(storeComputer, isUnfinished, isFinished);
                    // The store computer is registered with the scene even when the finished or
                    // unfinished flags hold it back from the scene's entity set.
                    scene.AddStoreComputer(storeComputer);
                }
                else if (mapObject.Type.Equals("banwall"))
                {
                    // Ban walls and doors ignore the finished and unfinished flags and always go
                    // straight into the scene.
                    BanWall banWall = new BanWall(pos);
                    banWall.LoadContent();
                    
                    scene.AddBanWall(banWall);
                    scene.AddToScene(banWall);
                }
                else if (mapObject.Type.Equals("door"))
                {
                    Door door = new Door(pos);
                    door.LoadContent();

                    scene.AddDoor(door);
                    scene.AddToScene(door);
                }
                else if (mapObject.Type.Equals("checkpoint"))
                {
                    CheckpointProp checkpoint = new CheckpointProp(pos);
                    checkpoint.LoadContent();
                    // The checkpoint manager builds the checkpoint from the prop, and the prop
                    // keeps a reference back to it.
                    checkpoint.Checkpoint = scene.CheckpointManager.CreateCheckpoint(checkpoint);

                    AddToScene(checkpoint, isUnfinished, isFinished);
                }
                else if (mapObject.Type.Equals("spike"))
                {
                    Property direction;
                    bool hasDirection = mapObject.Properties.TryGetValue("direction", out direction);

                    // Direction defaults to Up; values other than left, right or down, and any
                    // difference in case, also give Up.
                    Spike.DirectionEnum dirEnum = Spike.DirectionEnum.Up;
                    if (hasDirection)
                    {
                        if (direction.RawValue.Equals("left"))
                        {
                            dirEnum = Spike.DirectionEnum.Left;
                        }
                        else if (direction.RawValue.Equals("right"))
                        {
                            dirEnum = Spike.DirectionEnum.Right;
                        }
                        else if (direction.RawValue.Equals("down"))
                        {
                            dirEnum = Spike.DirectionEnum.Down;
                        }
                    }

                    Spike spike = new Spike(pos, dirEnum);
                    spike.LoadContent();

                    AddToScene(spike, isUnfinished, isFinished);
                }
                else if (mapObject.Type.Equals("mobSpawner"))
                {
                    Property mobType;
                    mapObject.Properties.TryGetValue("mobType", out mobType);

                    Property spawnRateProp;
                    mapObject.Properties.TryGetValue("spawnRate", out spawnRateProp);
                    float spawnRate;
                    // If parsing fails, TryParse leaves 0. The float is parsed with the invariant
                    // culture.
                    float.TryParse(spawnRateProp.RawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out spawnRate);

                    Property numMobsProp;
                    mapObject.Properties.TryGetValue("numMobs", out numMobsProp);
                    int numMobs;
                    int.TryParse(numMobsProp.RawValue, out numMobs);

                    // Only Sheep and ZombieSheep create spawners; any other mobType leaves the
                    // object without effect, and only zombie-sheep spawners are also registered
                    // through AddZombieSheepSpawner.
                    switch (mobType.RawValue)
                    {
                        case "Sheep":
                            MobSpawner<Sheep> sheepSpawner = new MobSpawner<Sheep>(pos) { SpawnRate = spawnRate, MaxNumMobs = numMobs };
                            sheepSpawner.LoadContent();

                            scene.AddToScene(sheepSpawner);
                            break;
                        case "ZombieSheep":
                            MobSpawner<ZombieSheep> zombieSheepSpawner = new MobSpawner<ZombieSheep>(pos) { SpawnRate = spawnRate, MaxNumMobs = numMobs };
                            zombieSheepSpawner.LoadContent();

                            scene.AddZombieSheepSpawner(zombieSheepSpawner);
                            scene.AddToScene(zombieSheepSpawner);
                            break;
                    }
                }
                else if (mapObject.Type.Equals("mob"))
                {
                    Mob mob = null;

                    Property mobType;
                    mapObject.Properties.TryGetValue("mobType", out mobType);

                    // Mob types are matched case-sensitively, so "zombieSheep" here differs from
                    // the spawner's "ZombieSheep"; any other type leaves mob null and skips the
                    // death check below.
                    switch (mobType.RawValue)
                    {
                        case "Sheep":
                            mob = new Sheep();
                            mob.LoadContent();
                            mob.Respawn(pos);
                            // A killed sheep is never added to the scene, but the check below
                            // still calls Die on it.
                            if (!MapState.KilledMobPositions.Contains(pos)) scene.AddSheep((Sheep)mob);
                            break;
                        case "Zombie":
                            mob = new Zombie(pos);
                            mob.LoadContent();
                            scene.AddZombie((Zombie)mob);
                            break;
                        case "zombieSheep":
                            mob = new ZombieSheep();
                            mob.LoadContent();
                            mob.Respawn(pos);
                            break;
                    }

                    // Killed mobs are created and then killed with Die(false) instead of being
                    // skipped, so their objects still exist after a reload.
                    if (MapState.KilledMobPositions.Contains(pos) && mob != null)
                    {
                        mob.Die(false);
                    }
                }
                else if (mapObject.Type.Equals("trigger"))
                {
                    // Either event name stays null when its property is absent, and the trigger
                    // volume is built with that null.
                    string onActivateEvent = null;
                    string onCollideEvent = null;

                    Property onActivate;
                    bool hasActivateEvent = mapObject.Properties.TryGetValue("onActivate", out onActivate);
                    if (hasActivateEvent) onActivateEvent = onActivate.RawValue;
                    Property onCollide;
                    bool hasCollideEvent = mapObject.Properties.TryGetValue("onCollide", out onCollide);
                    if (hasCollideEvent) onCollideEvent = onCollide.RawValue;

                    // Extents are the object's full pixel width and height converted to meters,
                    // not half sizes, while pos is the center raised one tile.
                    Vector2 extents = new Vector2(mapObject.Bounds.Width, mapObject.Bounds.Height) * Units.MetersPerPixel;

                    TriggerVolume trigger = new TriggerVolume(pos, extents, onCollideEvent, onActivateEvent) { Name = mapObject.Name };
                    scene.AddToScene(trigger);
                }
                else if (mapObject.Type.Equals("zone"))
                {
                    Property shadow;
                    bool hasShadowProperty = mapObject.Properties.TryGetValue("shadow", out shadow);
                    bool isShadowZone = false;
                    // shadow, isSnow and isUnfinished use bool.Parse, so a value other than true
                    // or false throws FormatException.
                    if (hasShadowProperty) isShadowZone = bool.Parse(shadow.RawValue);

                    Property snow;
                    bool hasSnowProperty = mapObject.Properties.TryGetValue("isSnow", out snow);
                    bool isSnowZone = false;
                    if (hasSnowProperty) isSnowZone = bool.Parse(snow.RawValue);

                    Property unfinishedProp;
                    bool hasUnfinishedZoneProperty = mapObject.Properties.TryGetValue("isUnfinished", out unfinishedProp);
                    bool isUnfinishedZone = false;
                    if (hasUnfinishedZoneProperty) isUnfinishedZone = bool.Parse(unfinishedProp.RawValue);

                    Property music;
                    bool hasMusicProperty = mapObject.Properties.TryGetValue("musicType", out music);
                    MusicPlayer.MusicTypeEnum musicTypeEnum = MusicPlayer.MusicTypeEnum.None;
                    // Music names are parsed ignoring case; a name that is not an enum member
                    // throws ArgumentException. Without the property the zone uses None.
                    if (hasMusicProperty) musicTypeEnum = (MusicPlayer.MusicTypeEnum)Enum.Parse(typeof(MusicPlayer.MusicTypeEnum), music.RawValue, true);

                    Property zoneNameProp;
                    bool hasNameProp = mapObject.Properties.TryGetValue("zoneName", out zoneNameProp);
                    // Zone objects without a zoneName create nothing, although their other
                    // properties were already parsed and could already have thrown.
                    if (hasNameProp)
                    {
                        Zone zone = new Zone() {
                            Name = zoneNameProp.RawValue, IsShadowZone = isShadowZone, 
                            IsSnowZone = isSnowZone, IsUnfinishedZone = isUnfinishedZone,
                            MusicType = musicTypeEnum
                        };
                        scene.AddZoneToScene(zone);

                        Vector2 extents = new Vector2(mapObject.Bounds.Width, mapObject.Bounds.Height) * Units.MetersPerPixel;

                        // The volume refers to its zone by name only, so two zones sharing a name
                        // are not told apart by their volumes.
                        ZoneVolume volume = new ZoneVolume(pos, extents, zone.Name);
                        scene.AddToScene(volume);
                    }
                }
                else if (mapObject.Type.Equals("invisiblewall"))
                {
                    Vector2 extents = new Vector2(mapObject.Bounds.Width, mapObject.Bounds.Height) * Units.MetersPerPixel;
                    InvisibleWall wall = new InvisibleWall(pos, extents);
                    scene.AddToScene(wall);
                }
                else if (mapObject.Type.Equals("locator"))
                {
                    Locator loc = new Locator() { Position = pos, Name = mapObject.Name };
                    // Locators are registered under the object's name for later lookup and have no
                    // visual or physics presence.
                    scene.LocatorManager.AddLocator(loc);
                }
                else if (mapObject.Type.Equals("billboard"))
                {
                    Billboard billboard = new Billboard(pos);
                    billboard.LoadContent();

                    AddToScene(billboard, isUnfinished, isFinished);
                    scene.AddBillboard(billboard);
                }
                else if (mapObject.Type.Equals("mattockProp"))
                {
                    MattockProp mattockProp = new MattockProp(pos);
                    mattockProp.LoadContent();

                    AddToScene(mattockProp, isUnfinished, isFinished);
                    // Only one mattock prop is kept on the scene; with several such objects the
                    // last one processed wins.
                    scene.MattockProp = mattockProp;
                }
                else if (mapObject.Type.Equals("gravestone"))
                {
                    Property gravestoneProp;
                    // Gravestones without a message property are skipped rather than created
                    // blank.
                    if (mapObject.Properties.TryGetValue("message", out gravestoneProp))
                    {
                        string message = gravestoneProp.RawValue;

                        GravestoneProp gravestone = new GravestoneProp(pos, message);
                        gravestone.LoadContent();

                        AddToScene(gravestone, isUnfinished, isFinished);
                    }
                }
                else if (mapObject.Type.Equals("walljumpsign"))
                {
                    Property flip;
                    bool hasFlipProperty = mapObject.Properties.TryGetValue("flip", out flip);
                    // The flip flag is true only for the exact lowercase string "true".
                    bool flipped = hasFlipProperty && flip.RawValue.Equals("true");

                    WalljumpSign sign = new WalljumpSign(pos, flipped);
                    sign.LoadContent();
                    
                    AddToScene(sign, isUnfinished, isFinished);
                    scene.AddWalljumpSign(sign);
                }
            }
        }

        /// <summary>
        /// Routes an entity by its layer flags: unfinished first, then finished, otherwise straight
        /// into the scene. NPCs go through SpawnNPC instead of scene.AddToScene.
        /// </summary>
        private void AddToScene(Entity entity, bool isUnfinished, bool isFinished)
        {
            Scene scene = SceneManager.Instance.CurrentScene;
            if (isUnfinished)
            {
                unfinishedWorldEntities.Add(entity);
            }
            else if (isFinished)
            {
                finishedWorldEntities.Add(entity);
            }
            else
            {
                if (entity is NPC)
                {
                    NPC npc = (NPC)entity;
                    SpawnNPC(npc);
                }
                else scene.AddToScene(entity);
            }
        }

        /// <summary>
        /// Special behaviors that must be dealt with when respawning an NPC
        /// </summary>
        private void SpawnNPC(NPC npc)
        {
            Scene scene = SceneManager.Instance.CurrentScene;
            // Respawns at the position Teleport already set, registers with the NPC manager, and
            // then kills the NPC without effects if that exact position is recorded as a kill.
            npc.Respawn(npc.GetPhysicsObject().Position);
            scene.NPCManager.AddNPC(npc);
            if (MapState.KilledMobPositions.Contains(npc.GetPhysicsObject().Position))
            {
                npc.Die(false);
            }
        }

        /// <summary>
        /// Counts the coin in its section and in TotalCoins before and regardless of the collected
        /// check, so both totals cover every placed coin. The returned position is the one passed
        /// in.
        /// </summary>
        private Vector2 AddCoinToScene(Scene scene, Vector2 pos, int section, bool isUnfinished, bool isFinished)
        {
            sectionCoinCount[section]++;
            if (!MapState.CollectedPickupPositions.Contains(pos))
            {
                Coin coin = new Coin(pos);
                coin.LoadContent();

                AddToScene(coin, isUnfinished, isFinished);
            }
            TotalCoins++;
            return pos;
        }

        /// <summary>
        /// Copies a Tiled tile layer into a TileLayer grid, then files it by depth and by its
        /// unfinished or finished flag.
        /// </summary>
        private void AddTileLayer(TiledLib.TileLayer tileLayer)
        {
            TileLayer layer = new TileLayer(tileLayer.Width, tileLayer.Height);

            Property ignore;
            bool ignored = tileLayer.Properties.TryGetValue("ignore", out ignore);
            // Only the exact string "true" skips the layer; other values, such as "True", keep it.
            if (ignored && ignore.RawValue.Equals("true")) {
                // Leave it out
                return;
            }

            Property unfinished;
            bool hasUnfinishedProperty = tileLayer.Properties.TryGetValue("unfinished", out unfinished);
            Property finished;
            bool hasFinishedProperty = tileLayer.Properties.TryGetValue("finished", out finished);

            for (int x = 0; x < tileLayer.Width; ++x)
            {
                for (int y = 0; y < tileLayer.Height; ++y)
                {
                    // Empty cells are null and skipped. Tile (3, 4) is placed at (1.5, 2.0) meters
                    // with size 0.5 by 0.5.
                    if (tileLayer.Tiles[x, y] != null)
                    {
                        layer.Add(new Tile(tileLayer.Tiles[x, y], new Vector2(x * Map.TILE_SIZE_IN_METERS, y * Map.TILE_SIZE_IN_METERS),
                                         new Vector2(Map.TILE_SIZE_IN_METERS)),
                                  x, y);
                    }
                }
            }

            // The finished flag is parsed only when unfinished is absent or false, because of
            // short-circuiting; with both true the layer is unfinished.
            if (hasUnfinishedProperty && bool.Parse(unfinished.RawValue))
            {
                // With a background depth of 0.9 and a foreground depth of 0.1, a depth of 0.9 or
                // more goes to background, 0.5 goes to midground, and 0.1 or less goes to
                // foreground.
                if (tileLayer.LayerDepth >= backgroundLayerDepth)
                {
                    unfinishedBackgroundLayers.Add(layer);
                }
                else if (tileLayer.LayerDepth > foregroundLayerDepth)
                {
                    unfinishedMidgroundLayers.Add(layer);
                }
                else
                {
                    unfinishedForegroundLayers.Add(layer);
                }
            }
            else if (hasFinishedProperty && bool.Parse(finished.RawValue))
            {
                if (tileLayer.LayerDepth >= backgroundLayerDepth)
                {
                    finishedBackgroundLayers.Add(layer);
                }
                else if (tileLayer.LayerDepth > foregroundLayerDepth)
                {
                    finishedMidgroundLayers.Add(layer);
                }
                else
                {
                    finishedForegroundLayers.Add(layer);
                }
            }
            else
            {
                if (tileLayer.LayerDepth >= backgroundLayerDepth)
                {
                    backgroundLayers.Add(layer);
                }
                else if (tileLayer.LayerDepth > foregroundLayerDepth)
                {
                    midgroundLayers.Add(layer);
                }
                else
                {
                    foregroundLayers.Add(layer);
                }
            }
        }

        /// <summary>
        /// Turns every non-null cell of a collision layer into one tile-sized box. Unflagged boxes
        /// go straight into the physics manager, and flagged ones wait in the held-back lists.
        /// </summary>
        protected void ConstructCollisionLayerFromTiledMap(TiledLib.TileLayer collisionLayer)
        {
            Property unfinished;
            bool hasUnfinishedProperty = collisionLayer.Properties.TryGetValue("unfinished", out unfinished);
            Property finished;
            bool hasFinishedProperty = collisionLayer.Properties.TryGetValue("finished", out finished);
            bool isUnfinished = hasUnfinishedProperty && bool.Parse(unfinished.RawValue);
            bool isFinished = hasFinishedProperty && bool.Parse(finished.RawValue);

            for (int x = 0; x < collisionLayer.Width; ++x)
            {
                for (int y = 0; y < collisionLayer.Height; ++y)
                {
                    if (collisionLayer.Tiles[x, y] != null)
                    {
                        // The box is built from the same grid-to-meter conversion as the drawn
                        // tiles, so cell (3, 4) starts at (1.5, 2.0) with sides of 0.5.
                        CollisionTile tile = new CollisionTile(new AABB(new Vector2(x * Map.TILE_SIZE_IN_METERS,
                                                                             y * Map.TILE_SIZE_IN_METERS),
                                                             Map.TILE_SIZE_IN_METERS, Map.TILE_SIZE_IN_METERS));
                        if (isUnfinished)
                        {
                            unfinishedWorldCollisionTiles.Add(tile);
                        }
                        else if (isFinished)
                        {
                            finishedWorldCollisionTiles.Add(tile);
                        }
                        else
                        {
                            SceneManager.Instance.CurrentScene.PhysicsManager.AddCollisionTile(tile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the held-back unfinished entities to the scene; this only adds and does not remove
        /// entities from the finished set. NPCs are added to the scene and also spawned through
        /// SpawnNPC.
        /// </summary>
        public void AddObjectsFromUnfinishedWorld()
        {
            foreach (Entity entity in unfinishedWorldEntities)
            {
                SceneManager.Instance.CurrentScene.AddToScene(entity);
                if (entity is NPC)
                {
                    NPC npc = (NPC)entity;
                    SpawnNPC(npc);
                }
            }
        }

        public void AddObjectsFromFinishedWorld()
        {
            // Removing the unfinished entities first lets this switch the world from the
            // unfinished state to the finished one.
            foreach (Entity entity in unfinishedWorldEntities)
            {
                SceneManager.Instance.CurrentScene.RemoveFromScene(entity);
            }

            foreach (Entity current in finishedWorldEntities)
            {
                SceneManager.Instance.CurrentScene.AddToScene(current);
                if (current is NPC)
                {
                    NPC npc = (NPC)current;
                    SpawnNPC(npc);
                }
            }
        }

        /// <summary>
        /// Removes the finished boxes before adding the unfinished ones, so only one held-back set
        /// is active in physics; the unflagged boxes added at load stay throughout.
        /// </summary>
        public void AddCollisionFromUnfinishedWorld()
        {
            foreach (CollisionTile tile in finishedWorldCollisionTiles)
            {
                SceneManager.Instance.CurrentScene.PhysicsManager.RemoveCollisionTile(tile);
            }

            foreach (CollisionTile tile in unfinishedWorldCollisionTiles)
            {
                SceneManager.Instance.CurrentScene.PhysicsManager.AddCollisionTile(tile);
            }
        }

        /// <summary>
        /// Mirror of the method above: removes the unfinished boxes and then adds the finished
        /// ones.
        /// </summary>
        public void AddCollisionFromFinishedWorld()
        {
            foreach (CollisionTile tile in unfinishedWorldCollisionTiles)
            {
                SceneManager.Instance.CurrentScene.PhysicsManager.RemoveCollisionTile(tile);
            }

            foreach (CollisionTile tile in finishedWorldCollisionTiles)
            {
                SceneManager.Instance.CurrentScene.PhysicsManager.AddCollisionTile(tile);
            }
        }

        /// <summary>
        /// Advances every parallax layer by dt, the elapsed time passed by the caller, but only
        /// while ParallaxEnabled is set.
        /// </summary>
        public void Update(float dt)
        {
            if (ParallaxEnabled) {
                foreach (ParallaxLayer layer in backgroundParallaxLayers)
                {
                    layer.Update(dt);
                }
            }
        }

        public void DrawBackgroundParallaxLayers(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Reads IsDay once per call, so every layer drawn in one call uses the same day or
            // night choice.
            bool day=this.MapState.IsDay;
            foreach (ParallaxLayer layer in backgroundParallaxLayers)
            {
                // A layer is drawn when its flag matches the current time of day; a layer with
                // both flags is always drawn.
                if((day && layer.DayEnabled)||((!day) && layer.NightEnabled))
                    layer.Draw(gameTime, spriteBatch);
            }
        }

        /// <summary>
        /// Draws the always-present layers first and then the requested held-back sets, so
        /// held-back layers overlap them; with both flags set the finished layers are drawn last.
        /// </summary>
        public void DrawBackgroundLayers(GameTime gameTime, SpriteBatch spriteBatch, Rectangle bounds, 
                                         bool includeUnfinished, bool includeFinished)
        {
            foreach (TileLayer layer in backgroundLayers)
            {
                layer.Draw(gameTime, spriteBatch, bounds);
            }
            if (includeUnfinished)
            {
                foreach (TileLayer layer in unfinishedBackgroundLayers)
                {
                    layer.Draw(gameTime, spriteBatch, bounds);
                }
            }
            if (includeFinished)
            {
                foreach (TileLayer layer in finishedBackgroundLayers)
                {
                    layer.Draw(gameTime, spriteBatch, bounds);
                }
            }
        }

        public void DrawMidgroundLayers(GameTime gameTime, SpriteBatch spriteBatch, Rectangle bounds)
        {
            // Shortcut that draws only the always-present midground layers.
            DrawMidgroundLayers(gameTime, spriteBatch, bounds, false, false);
        }

        public void DrawMidgroundLayers(GameTime gameTime, SpriteBatch spriteBatch, Rectangle bounds,
                                   bool includeUnfinished, bool includeFinished)
        {
            foreach (TileLayer layer in midgroundLayers)
            {
                layer.Draw(gameTime, spriteBatch, bounds);
            }

            if (includeUnfinished)
            {
                foreach (TileLayer layer in unfinishedMidgroundLayers)
                {
                    layer.Draw(gameTime, spriteBatch, bounds);
                }
            }
            if (includeFinished)
            {
                foreach (TileLayer layer in finishedMidgroundLayers)
                {
                    layer.Draw(gameTime, spriteBatch, bounds);
                }
            }
        }

        public void DrawForegroundLayers(GameTime gameTime, SpriteBatch spriteBatch, Rectangle bounds, 
                                         bool includeUnfinished, bool includeFinished)
        {
            foreach (TileLayer layer in foregroundLayers)
            {
                layer.Draw(gameTime, spriteBatch, bounds);
            }
            if (includeUnfinished)
            {
                foreach (TileLayer layer in unfinishedForegroundLayers)
                {
                    layer.Draw(gameTime, spriteBatch, bounds);
                }
            }
            if (includeFinished)
            {
                foreach (TileLayer layer in finishedForegroundLayers)
                {
                    layer.Draw(gameTime, spriteBatch, bounds);
                }
            }
        }

        /// <summary>
        /// Pickups, deaths and destructibles are recorded by the MapState, whose position sets
        /// ConstructFromTiledMap checks the next time the map is built.
        /// </summary>
        internal void RecordPickup(Collectible pickup)
        {
            MapState.RecordPickup(pickup);
        }

        internal void RecordMobDeath(Mob mob)
        {
            MapState.RecordMobDeath(mob);
        }

        internal void RecordDestructible(DestructibleProp destructible)
        {
            MapState.RecordDestructible(destructible);
        }
    }
}
