using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Core;
using Core.Input;
using Core.Render;

using Tweaker;

using DLCLib.Checkpoints;
using DLCLib.Conversation;
using DLCLib.Render;
using DLCLib.HUD;
using DLCLib.NIS;
using DLCLib.Effects;
using DLCLib.Input;
using DLCLib.Character;
using DLCLib.Character.LFOD;
using DLCLib.Physics;
using DLCLib.World;
using DLCLib.World.Props;
using DLCLib.Save;

using TiledLib;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace DLCLib
{
    /// <summary>
    /// A game world. This game contains entities and a physics manager. Scenes support rendering.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Set true to give the HUD the Xbox title safe area (1024x576). If false, a larger
        /// title safe area (1152x648) will be used.
        /// </summary>
        public static bool USE_XBOX_SAFE_AREA = true;


        /// <summary>
        /// PhysicsManager
        /// </summary>
        protected PhysicsManager physicsManager;

        /// <summary>
        /// Reference to the Player.
        /// </summary>
        protected Player thePlayer;

        /// <summary>
        /// Default camera that follows the player.
        /// </summary>
        protected Camera followPlayerCamera;

        /// <summary>
        /// Camera used during boss sequences.
        /// </summary>
        protected Camera bossCamera;

        /// <summary>
        /// Camera used while paused.
        /// </summary>
        protected Camera pauseCamera;

        /// <summary>
        /// Used to locate the camera for the pause menu and any stand alone screens.
        /// </summary>
        protected NIS.NISCameraTarget pauseCameraTarget;

        /// <summary>
        /// Used to locate the camera for boss fights.
        /// </summary>
        protected NIS.NISCameraTarget bossCameraTarget;

        /// <summary>
        /// The camera through which the world is drawn.
        /// </summary>
        protected Camera currentCamera;

        /// <summary>
        /// The map object.
        /// </summary>
        protected World.Map map;

        /// <summary>
        /// Entities in the scene.
        /// </summary>
        protected List<Entity> entities;

        /// <summary>
        /// Quick list of coins in the scene.
        /// </summary>
        protected List<Coin> coins;

        /// <summary>
        /// Quick list of sheep in the scene.
        /// </summary>
        protected List<Sheep> sheepList;

        /// <summary>
        /// Quick list of zombies in the scene.
        /// </summary>
        protected List<Zombie> zombieList;

        /// <summary>
        /// Quick list of zombie sheep spawners in the scene.
        /// </summary>
        protected List<MobSpawner<ZombieSheep>> zombieSheepSpawnerList;

        /// <summary>
        /// Quick list of banwalls in the level.
        /// </summary>
        protected List<BanWall> banWallList;

        /// <summary>
        /// Quick list of store computers in the level.
        /// </summary>
        protected List<StoreComputer> storeComputerList;

        /// <summary>
        /// Quick list of doors in the level.
        /// </summary>
        protected List<Door> doorList;

        /// <summary>
        /// Quick list of all billboards in the level.
        /// </summary>
        protected List<Billboard> billboardList;

        /// <summary>
        /// Quick list of all walljump signs in the level.
        /// </summary>
        protected List<WalljumpSign> walljumpsignList;

        /// <summary>
        /// Reference to the mattock if it exists in the level.
        /// </summary>
        protected MattockProp mattockProp;

        /// <summary>
        /// Entities to be added to the scene. This is how
        /// new entities are added. We need them to wait for us to get to
        /// the update loop because the render thread shouldn't touch the entities
        /// list, so that we don't have concurrency issues.
        /// </summary>
        protected List<Entity> toBeAddedEntities;

        /// <summary>
        /// Entities to be removed from the scene.
        /// </summary>
        protected List<Entity> toBeRemovedEntities;

        /// <summary>
        /// Temporary list used for quering objects in visible area.
        /// </summary>
        protected List<Core.Spatial.QuadTreeItem<Entity>> tempQueryList;


        /// <summary>
        /// Maintains loaded assets and asset management functions.
        /// </summary>
        protected AssetManager assetManager;

        /// <summary>
        /// Manages dialog.
        /// </summary>
        protected ConversationManager conversationManager;

        /// <summary>
        /// Manages positional locators and volumes.
        /// </summary>
        protected LocatorManager locatorManager;

        /// <summary>
        /// Manages Non Player Characters.
        /// </summary>
        protected NPCManager npcManager;

        /// <summary>
        /// Manages heads up displays.
        /// </summary>
        protected DLCHUDManager hudManager;

        /// <summary>
        /// Manages cut scenes and non interactive sequences.
        /// </summary>
        protected NISManager nisManager;

        /// <summary>
        /// Manages misc effects such as screen fades.
        /// </summary>
        protected EffectsManager effectsManager;

        /// <summary>
        /// Manages play state of each checkpoint.
        /// </summary>
        protected CheckpointManager checkpointManager;

        /// <summary>
        /// Basic effect. Used for drawing solid collidable tiles (no sprites).
        /// </summary>
        protected BasicEffect effect;
        protected SamplerState pointSamplerState;
        protected Matrix transformMatrixForNonBasicEffect;

        /// <summary>
        /// Draw the world through the basic effect instead of a transform matrix.
        /// </summary>
        [TweakBool] public static bool useBasicEffect = false;

        /// <summary>
        /// Everything needs to be able to add a timer.
        /// </summary>
        protected TimerCollection timers;

        /// <summary>
        /// Everything needs to be able to add an interpolator.
        /// </summary>
        protected InterpolatorCollection interpolators;

        /// <summary>
        /// List of entities currently visible to the player.
        /// </summary>
        protected List<Core.Spatial.QuadTreeItem<Entity>> visibleEntities;

        /// <summary>
        /// List of tirgger volumes in the level.
        /// </summary>
        protected List<TriggerVolume> triggerVolumes;

        /// <summary>
        /// The current Zone we're in.
        /// </summary>
        protected Zone currentZone;

        /// <summary>
        /// Contains the different areas of the level.
        /// </summary>
        protected Dictionary<string, Zone> zoneDictionary;

        /// <summary>
        /// Persistence for the system of events that have happened so far.
        /// Will be read from/loaded to and from SaveData.
        /// </summary>
        protected List<string> eventList;

        /// <summary>
        /// Used for sending scene to postFx pipeline. Don't allocate a new one each frame!
        /// </summary>
        protected RenderTarget2D postFXRT;

        /// <summary>
        /// Number of entities drawn in the last frame.
        /// </summary>
        private int entityDrawCount;

        #region FriendlyImmutableReferences

        /// <summary>
        /// The object controlled by the player.
        /// </summary>
        public Player Player { get { return thePlayer; } }

        /// <summary>
        /// The camera we're using to draw the scene.
        /// </summary>
        public Camera Camera { get { return currentCamera; } }

        /// <summary>
        /// The camera we use during pause. Allows menu effects (blur swirls, bumpmaps).
        /// </summary>
        public Camera PauseCamera { get { return pauseCamera; } }

        /// <summary>
        /// Map containing tile info for the level.
        /// </summary>
        public DLCLib.World.Map Map { get { return map; } }

        /// <summary>
        /// Collection of timers.
        /// </summary>
        public TimerCollection Timers { get { return timers; } }

        /// <summary>
        /// Collection of interpolators.
        /// </summary>
        public InterpolatorCollection Interpolators { get { return interpolators; } }

        /// <summary>
        /// Manage loaded assets and common loading tasks.
        /// </summary>
        public AssetManager AssetManager { get { return assetManager; } }

        /// <summary>
        /// Physics manager to assist queries within world space.
        /// </summary>
        public PhysicsManager PhysicsManager { get { return physicsManager; } }

        /// <summary>
        /// Manages in game dialog.
        /// </summary>
        public ConversationManager ConversationManager { get { return conversationManager; } }

        /// <summary>
        /// Manages location and vertex data for labelled locations.
        /// </summary>
        public LocatorManager LocatorManager { get { return locatorManager; } }

        /// <summary>
        /// Holds persistent instances of the NPCs in the world.
        /// </summary>
        public NPCManager NPCManager { get { return npcManager; } }

        /// <summary>
        /// Head's up display manager.
        /// </summary>
        public DLCHUDManager HUDManager { get { return hudManager; } }

        /// <summary>
        /// NIS machinery and housekeeping.
        /// </summary>
        public NISManager NISManager { get { return nisManager; } }

        /// <summary>
        /// Misc effects for the game.
        /// </summary>
        public EffectsManager EffectsManager { get { return effectsManager; } }

        /// <summary>
        /// Play state of the checkpoints.
        /// </summary>
        public CheckpointManager CheckpointManager { get { return checkpointManager; } }

        /// <summary>
        /// Grindstone NPC fixture for the world.
        /// </summary>
        public Grindstone Grindstone { get; set; }

        /// <summary>
        /// Goldfish in the Lit and zeldup World.
        /// </summary>
        public Goldfish Goldfish { get; set; }

        public MattockProp MattockProp { get; set; }

        public List<Coin> Coins { get { return coins; } }

        public List<Sheep> SheepList { get { return sheepList; } }

        public List<string> EventList { get { return eventList; } }

        /// <summary>
        /// Set true if the world is in boss mode. This zooms the camera way out.
        /// </summary>
        public bool IsBossMode { get; set; }

        /// <summary>
        /// Set true to make the pause menu screen be available while playing.
        /// </summary>
        public bool IsPauseAllowed { get; set; }

        /// <summary>
        /// Scale the game elapsedTime by this value. 1 = normal, 0.5 = half speed, 2 = double speed, etc.
        /// </summary>
        public float TimeScale { get; set; }

        /// <summary>
        /// When true, scene will not draw but will still update.
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// Current active zone.
        /// </summary>
        public Zone CurrentZone { get { return currentZone; } }

        /// <summary>
        /// Set this to true to prevent zones from changing the background music.
        /// </summary>
        public bool SuppressMusicChanges { get; set; }

        #endregion

        #region PublicSceneMethods

        /// <summary>
        /// Load the content for this world.
        /// </summary>
        public void LoadContent(SaveData saveData)
        {
            IsPauseAllowed = true;
            TimeScale = 1.0f;

            // Create a new asset manager. Assets are registered as the world content is created.
            assetManager = new AssetManager();
            assetManager.LoadContent();

            // Init the timers, interpolators.
            timers = new TimerCollection();
            interpolators = new InterpolatorCollection();

            // Init the vector that stores visible entities.
            visibleEntities = new List<Core.Spatial.QuadTreeItem<Entity>>(1000);

            // Init the vector that stores trigger volumes.
            triggerVolumes = new List<TriggerVolume>();

            // Init the conversation manager.
            conversationManager = new ConversationManager();

            // Init the NIS machinery.
            nisManager = new NISManager();
            nisManager.LoadContent();

            // Init misc effects machinery.
            effectsManager = new EffectsManager();
            effectsManager.LoadContent();

            // Start up the checkpoint system.
            checkpointManager = new CheckpointManager();

            // Zones
            zoneDictionary = new Dictionary<string, Zone>();

            // Define the locations of NPCs.
            npcManager = new NPCManager();

            // Create the entity lists
            entities = new List<Entity>();
            toBeAddedEntities = new List<Entity>();
            toBeRemovedEntities = new List<Entity>();
            tempQueryList = new List<Core.Spatial.QuadTreeItem<Entity>>();

            // Quick lists.
            coins = new List<Coin>();
            sheepList = new List<Sheep>();
            zombieList = new List<Zombie>();
            zombieSheepSpawnerList = new List<MobSpawner<ZombieSheep>>();
            banWallList = new List<BanWall>();
            storeComputerList = new List<StoreComputer>();
            doorList = new List<Door>();
            billboardList = new List<Billboard>();
            walljumpsignList = new List<WalljumpSign>();

            // Locators.
            locatorManager = new LocatorManager();

            // Create the HUD.
            LoadHUD();

            // Map id hand-coded here (why not?)
            string mapAssetName = System.IO.Path.Combine("data", "map");
            mapAssetName = System.IO.Path.Combine(mapAssetName, "world2");
            
            // Load the map asset from the asset manager.
            TiledLib.Map tiledMap = Singleton<DLCContentManager>.Instance.Load<TiledLib.Map>(mapAssetName);

            // Physics manager depends on map size!
            physicsManager = new PhysicsManager(tiledMap.Width + 2, tiledMap.Height + 2, World.Map.TILE_SIZE_IN_METERS);

            // Create map.
            map = new World.Map();
            MapState mapState = new MapState();
            // With no save the map starts from a new MapState, and the checkpoint set below comes
            // from that default state.
            if (saveData != null) { mapState = saveData.MapState; }

            // Create the event list
            eventList = new List<string>();

            // Creare the pause cam target. 
            pauseCameraTarget = new NISCameraTarget();

            // Inject the tilemap into our map.
            map.ConstructFromTiledMap(tiledMap, mapState);

            // Spawn the player at the spawn locator.
            Vector2 position;
            // The player is placed at the spawn locator found while the map is built, so the map
            // must be constructed before this call; the saved position is applied later by
            // TeleportPlayerToSavedPosition.
            locatorManager.GetPosition("spawn", out position);
            SetPauseCamPosition(position);
            thePlayer = new Player(position);
            thePlayer.LoadContent();
            AddToScene(thePlayer);

            // Create an adventure camera, focus on player.
            followPlayerCamera = new Camera();
            followPlayerCamera.Target = thePlayer;
            followPlayerCamera.Offset = new Vector2(0, -1);
            followPlayerCamera.SnapToTarget();

            // Setup and pause cam.
            pauseCamera = new Camera();
            pauseCamera.Offset = new Vector2(0, -1);
            pauseCamera.Target = pauseCameraTarget;
            pauseCamera.SnapToTarget();

            // Boss cam
            bossCameraTarget = new NISCameraTarget();
            bossCamera = new Camera();
            bossCamera.Offset = new Vector2(0, -1);
            bossCamera.Target = bossCameraTarget;
            bossCamera.SnapToTarget();

            // Activate the adventure cam by default.
            ResetCamera();

            // Update state based on save data
            UpdateStateFromSaveData(saveData);

            // Set the checkpoint. By default, SaveData's PlayerPosition is the
            // same as the checkpoint
            checkpointManager.SetCheckpoint(mapState.CheckpointPosition);

            // Move player back to the saved position or checkpoint
            TeleportPlayerToSavedPosition(saveData);


            // Sets HUD event handlers specific to the current campaign. IMPORTANT: The
            // Campaign.AttachHUDEventHandlers() function must update the coin prompt.
            Singleton<Campaigns.CampaignManager>
                .Instance.Campaign.AttachHUDEventHandlers( hudManager );


            // Create effect.
            effect = new BasicEffect(Singleton<RenderManager>.Instance.GraphicsDevice);
            effect.World = Matrix.Identity;
            // The projection is copied once at load; the view is refreshed every Update.
            effect.Projection = currentCamera.ProjectionMatrix;
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;

            // Create our render target we're using to send the Screen to
            // postFx pipeline.
            postFXRT = new RenderTarget2D(
                Singleton<RenderManager>.Instance.GraphicsDevice,
                2048,
                1024,
                false,
                SurfaceFormat.Color,
                DepthFormat.None,
                0,
                RenderTargetUsage.PreserveContents);
        }

        /// <summary>
        /// Update all states that are functionally carried
        /// between save files
        /// </summary>
        /// <param name="saveData"></param>
        protected void UpdateStateFromSaveData(SaveData saveData)
        {
            // Disable Zelda item usage temporarily
            Player.AllowPerformZeldaItem = false;

            // Restore any recorded player data
            if (saveData != null)
            {
                Player.Inventory = saveData.PlayerInventory;

                // Restore any recorded global awardment data
                Awardments.AwardmentManager.Instance.SetAllAwardmentStates(saveData.Awardments);

                // Restore any recorded DLC data
                Singleton<DLC.DLCManager>.Instance.SetAllPackStates(saveData.DLCPacks);

                // Restore any jump cue data
                TriggerUtil.JumpCueCleared = true;

                // Resetore any recorded events
                eventList = saveData.EventList;
            }

            // Allow the campaign to do any save data dependent startup operations before allowing gameplay
            Singleton<Campaigns.CampaignManager>.Instance.Campaign.OnSaveDataLoad(saveData);

            // Reenable zelda item
            Player.AllowPerformZeldaItem = true;
        }

        private void TeleportPlayerToSavedPosition(SaveData saveData)
        {
            // Place and orient the player where he was left.
            if (Singleton<Campaigns.CampaignManager>.Instance.Campaign.SpawnOnlyAtCheckpoint)
            {
                // A campaign with this flag always starts at the checkpoint's respawn point and
                // ignores any saved position.
                Player.Teleport(checkpointManager.GetRespawnPosition());
            }
            else
            {
                // Just take the saved position
                if (saveData != null)
                {
                    Player.Teleport(saveData.PlayerPosition);
                }
            }
        }

        /// <summary>
        /// Called by stuff like NPCs to recoed game events by name.
        /// </summary>
        /// <param name="eventName"></param>
        internal void AddEvent(string eventName)
        {
            // Each event name is recorded once, no matter how often it is raised. The list is the
            // one restored from the save when there is one.
            if (!eventList.Contains(eventName))
            {
                eventList.Add(eventName);
            }
        }

        /// <summary>
        /// Tell the map system to record this pickup accordingly.
        /// </summary>
        /// <param name="pickup"></param>
        internal void RecordPickup(Collectible pickup)
        {
            map.RecordPickup(pickup);
        }

        /// <summary>
        /// Tell the map system to record this mob as dead accordingly.
        /// </summary>
        /// <param name="mob"></param>
        internal void RecordMobDeath(Mob mob)
        {
            // A mob the map reloads dead has its death recorded already: it is no new kill.
            bool isNewKill = !map.MapState.KilledMobPositions.Contains(mob.GetSpawnPosition());
            map.RecordMobDeath(mob);

            // If sheep, remove from lists
            if (mob is Sheep)
            {
                // Only sheep are dropped from a quick list on death; other mobs stay in their
                // lists, such as zombieList, which SpawnZombies respawns from.
                sheepList.Remove((Sheep)mob);
            }

            // Control the flock murderer awardment
            if (isNewKill) Awardments.AwardmentUtil.CheckMurdererAwardment();
        }

        /// <summary>
        /// Tell the map system to record this destructible as dead accordingly.
        /// </summary>
        /// <param name="destructible"></param>
        internal void RecordDestructible(DestructibleProp destructible)
        {
            map.RecordDestructible(destructible);
        }

        /// <summary>
        /// Create the HUD based on the current campaign. Called during world lazy-load.
        /// </summary>
        private void LoadHUD()
        {
            // Texture used to draw the gauges (color == bar).
            pointSamplerState = new SamplerState
            {
                AddressU = TextureAddressMode.Clamp,
                AddressV = TextureAddressMode.Clamp,
                AddressW = TextureAddressMode.Clamp,
                Filter = TextureFilter.Point,
                MaxAnisotropy = 0,
                MaxMipLevel = 0,
                MipMapLevelOfDetailBias = 0.0f
            };

            // A 1x1 white pixel that the HUD can tint and stretch to draw solid bars.
            Texture2D effectsTexture = new Texture2D(Singleton<RenderManager>.Instance.GraphicsDevice, 1, 1);
            effectsTexture.SetData<Color>(new Color[] { Color.White });

            // Create the hud manager.
            if (USE_XBOX_SAFE_AREA)
            {
                Rectangle safeRenderReference = new Rectangle(0, 0, 1280, 720);
                Rectangle safeTitleReference = new Rectangle(0, 0, 1024, 576);
                // Centres the title safe area on the 1280x720 reference: (1280-1024)/2 = 128 and
                // (720-576)/2 = 72 pixels on each side.
                safeTitleReference.X = (1280 - 1024) / 2;
                safeTitleReference.Y = (720 - 576) / 2;
                hudManager = new DLCHUDManager(safeRenderReference, safeTitleReference);
            }
            else
            {
                Rectangle safeRenderReference = new Rectangle(0, 0, 1280, 720);
                Rectangle safeTitleReference = new Rectangle(0, 0, 1152, 648);
                // Centres the larger area: (1280-1152)/2 = 64 and (720-648)/2 = 36 pixels on each
                // side.
                safeTitleReference.X = (1280 - 1152) / 2;
                safeTitleReference.Y = (720 - 648) / 2;
                hudManager = new DLCHUDManager(safeRenderReference, safeTitleReference);
            }

            hudManager.LoadContent(effectsTexture);
        }

        /// <summary>
        /// Set the position of the pause camera target.
        /// </summary>
        /// <param name="position"></param>
        public void SetPauseCamPosition(Vector2 position)
        {
            pauseCameraTarget.GetPhysicsObject().Position = position;
        }

        /// <summary>
        /// Set the position of the boss event cam. This is generally something handed to us by a zone IO listener.
        /// </summary>
        /// <param name="position"></param>
        public void SetBossCamPosition(Vector2 position)
        {
            bossCameraTarget.GetPhysicsObject().Position = position;
        }

        /// <summary>
        /// Add this entity to the world.
        /// </summary>
        /// <param name="entity">Entity to be added</param>
        public void AddToScene(Entity entity)
        {
            // Entities are only queued here; they are not drawn or updated until the next Update
            // adds them.
            toBeAddedEntities.Add(entity);

            // Trigger volumes and coins join their quick lists at once, while the main entity list
            // and physics get them only when UpdateAddedEntities runs in the next Update.
            if (entity is TriggerVolume)
            {
                // Put it in a quick list for finding volumes.
                triggerVolumes.Add((TriggerVolume)entity);
            }

            if (entity is Coin)
            {
                // Put it in a quick list for collisions.
                coins.Add((Coin)entity);
            }
        }

        internal void AddSheep(Sheep sheep)
        {
            sheepList.Add(sheep);
        }

        internal void AddZombie(Zombie zombie)
        {
            zombieList.Add(zombie);
        }

        internal void AddZombieSheepSpawner(MobSpawner<ZombieSheep> spawner)
        {
            zombieSheepSpawnerList.Add(spawner);
        }

        internal void AddBanWall(BanWall banWall)
        {
            banWallList.Add(banWall);
        }

        internal void AddBillboard(Billboard board)
        {
            billboardList.Add(board);
        }

        internal void AddWalljumpSign(WalljumpSign sign)
        {
            walljumpsignList.Add(sign);
        }

        internal void AddDoor(Door door)
        {
            doorList.Add(door);
        }

        internal void AddStoreComputer(StoreComputer computer)
        {
            storeComputerList.Add(computer);
        }

        internal void SetAllDoorLocks(bool locked)
        {
            foreach (Door door in doorList)
            {
                door.IsLocked = locked;
            }
        }

        internal void OpenAllDoors()
        {
            foreach (Door door in doorList)
            {
                door.Open();
            }
        }

        internal void CloseAllDoors()
        {
            foreach (Door door in doorList)
            {
                door.Close();
            }
        }

        internal void ActivateStoreComputers()
        {
            foreach (StoreComputer computer in storeComputerList)
            {
                computer.IsActive = true;
            }
        }

        internal void ActivateBillboards()
        {
            foreach (Billboard board in billboardList)
            {
                board.IsActive = true;
            }
        }

        internal void SetBillboardMode(Billboard.AdMode mode)
        {
            foreach (Billboard board in billboardList)
            {
                board.SetAdMode(mode);
            }
        }

        internal void ActivateBanWalls()
        {
            foreach (BanWall banWall in banWallList)
            {
                banWall.IsActive = true;
            }
        }

        internal void DeactivateBanWalls()
        {
            foreach (BanWall banWall in banWallList)
            {
                banWall.IsActive = false;
            }
        }

        internal void ToggleWalljumpSigns(bool isActive)
        {
            foreach (WalljumpSign sign in walljumpsignList)
            {
                sign.IsActive = isActive;
            }
        }

        internal void ActivateZombieSheepSpawners()
        {
            foreach (MobSpawner<ZombieSheep> spawner in zombieSheepSpawnerList)
            {
                spawner.Activate();
            }
        }

        internal void DeactivateZombieSheepSpawners(bool killAll)
        {
            foreach (MobSpawner<ZombieSheep> spawner in zombieSheepSpawnerList)
            {
                spawner.Deactivate(killAll);
            }
        }

        internal void SpawnZombies()
        {
            foreach (Zombie zombie in zombieList)
            {
                // Every listed zombie is respawned at its own spawn position, dead or alive.
                zombie.Respawn(zombie.GetSpawnPosition());
            }
        }

        /// <summary>
        /// Add entities queued to be added. This happens at the end of Update.
        /// </summary>
        protected void UpdateAddedEntities()
        {
            // Runs on the update thread only, so the entities list is never changed while the
            // render thread could be reading it.
            foreach (Entity toBeAddedEntity in toBeAddedEntities)
            {
                // An entity queued twice is listed only once, but the Contains check does not
                // cover the physics add below, which runs once for every queued copy.
                if (!entities.Contains(toBeAddedEntity))
                {
                    entities.Add(toBeAddedEntity);
                }

                if (toBeAddedEntity is IPhysical)
                {
                    physicsManager.AddToWorld((IPhysical)toBeAddedEntity);
                }
            }

            // Cleared after the loop so entities queued during this pass wait for the next frame's
            // pass.
            toBeAddedEntities.Clear();
        }

        /// <summary>
        /// Remove this entity from the world.
        /// </summary>
        /// <param name="entity">Entity to be removed</param>
        public void RemoveFromScene(Entity entity)
        {
            toBeRemovedEntities.Add(entity);

            // Coins leave the collision quick list right away, not at the end of the update, so
            // the same frame's collisions no longer see a coin already collected.
            if (entity is Coin)
            {
                // Remove from quick list for collisions.
                coins.Remove((Coin)entity);
            }
        }

        /// <summary>
        /// Remove entities queued to be removed. This happens at the end of Update.
        /// </summary>
        protected void UpdateRemovedEntities()
        {
            foreach (Entity toBeRemovedEntity in toBeRemovedEntities)
            {
                // Removing an entity that is not in the list does nothing, so queueing the same
                // removal twice is harmless for this list.
                entities.Remove(toBeRemovedEntity);

                if (toBeRemovedEntity is IPhysical)
                {
                    physicsManager.RemoveFromWorld((IPhysical)toBeRemovedEntity);
                }
            }

            toBeRemovedEntities.Clear();
        }

        /// <summary>
        /// Simulate moving the player.
        /// </summary>
        /// <param name="input"></param>
        internal void HandleInput(Core.Input.InputState input, PlayerIndex playerIndex)
        {
            int playerValue = (int)playerIndex;

            thePlayer.PlayerInput = new PlayerInput(input, playerValue);
        }

        /// <summary>
        /// Switch back to the boss camera or the follow camera.
        /// </summary>
        public void ResetCamera()
        {
            if ( IsBossMode )
                currentCamera = bossCamera;
            else
                currentCamera = followPlayerCamera; 
        }

        /// <summary>
        /// Draw the scene through the given camera.
        /// </summary>
        /// <param name="camera"></param>
        public void SetCamera(Camera camera)
        {
            currentCamera = camera;

            // IMPORTANT!!
            // If there is any extra stuff we need to do about a change in cam, do it
            // here.
        }

        /// <summary>
        /// Switch the map between day and night.
        /// </summary>
        /// <param name="dayTime"></param>
        public void SetDaytime(bool dayTime)
        {
            map.MapState.IsDay = dayTime;
        }

        /// <summary>
        /// Reset all listed volumes.
        /// </summary>
        internal void ResetTriggerVolumes()
        {
            foreach (TriggerVolume volume in triggerVolumes)
            {
                volume.Enabled = true;
            }
        }

        /// <summary>
        /// Find a trigger volume by name.
        /// </summary>
        /// <param name="name">Volume's name string.</param>
        /// <returns>The volume, or null if none has that name.</returns>
        public TriggerVolume GetTriggerVolumeByName(string name)
        {
            foreach (TriggerVolume volume in triggerVolumes)
            {
                // Names are matched exactly and are case sensitive; volumes without a name are
                // skipped, and the first match in the order they were added is returned.
                if (volume.Name != null && volume.Name.Equals(name))
                    return volume;
            }
            return null;
        }

        /// <summary>
        /// Register a zone with the scene.
        /// </summary>
        /// <param name="zone">The zone we are adding to the scene.</param>
        public void AddZoneToScene(Zone zone)
        {
            // Zone names are unique keys; a second zone with a name already registered is ignored,
            // and the first one added stays.
            if (!zoneDictionary.ContainsKey(zone.Name))
            {
                zoneDictionary.Add(zone.Name, zone);
            }
        }

        /// <summary>
        /// Set the current active Zone of the scene
        /// </summary>
        /// <param name="zoneName"></param>
        public void SetZone(string zoneName)
        {
            if (zoneName != null)
            {
                Zone zone;
                bool found = zoneDictionary.TryGetValue(zoneName, out zone);
                if(found)
                {
                    // Setting the same zone again does not raise OnExit or OnEnter.
                    if (zone != currentZone)
                    {
                        if (currentZone != null)
                        {
                            currentZone.OnExit();
                        }

                        if (zone != null)
                        {
                            // True only when there was no previous zone, which is the first zone
                            // entered after loading; the zone gets this as its OnEnter argument.
                            bool isOnExitEvent = (currentZone == null);
                            zone.OnEnter(isOnExitEvent);
                        }
                    }

                    // Also assigned when the zone is unchanged; enter and exit handlers run only
                    // when the zone actually changes. A name not found in the dictionary, or a
                    // null name, leaves the current zone as it is.
                    currentZone = zone;
                }
            }
        }

        /// <summary>
        /// Update timers, entities, physics, camera and HUD.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // How much time has passed?
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds * TimeScale;

            // Update timers.
            timers.Update(elapsedTime);

            // Update interpolators.
            interpolators.Update(elapsedTime);

            // Don't update when we're loading.
            if (IsLoading) { return; }

            // Update NIS machinery
            nisManager.Update(elapsedTime);

            // Update misc effects.
            effectsManager.Update(elapsedTime);

            // Add entities queued for adding.
            UpdateAddedEntities();

            // Zero control?
            if (nisManager.HasControl)
            {
                // While an NIS holds control the player gets empty input every frame, after any
                // input set by HandleInput, so nothing the pad does reaches the player.
                thePlayer.PlayerInput = PlayerInput.Empty;
            }

            // Prep and then update the stuff we can see.
            tempQueryList.Clear();
            // Uses the camera's larger bounds rather than the drawing bounds, so entities just off
            // screen keep updating and do not freeze the moment they scroll out of view.
            physicsManager.QueryAABB(Camera.LargerBoundsInMeters, ref tempQueryList);
            // The same query result is used for both the pre-physics and post-physics passes, so
            // an entity that gets one call in a frame gets the other, even if physics moves it out
            // of the bounds.
            foreach (Core.Spatial.QuadTreeItem<Entity> item in tempQueryList)
            {
                // First update
                item.Entity.PrePhysicsUpdate(elapsedTime);
            }

            // Step through the physics sim.
            physicsManager.Step(elapsedTime);

            // Update again
            foreach (Core.Spatial.QuadTreeItem<Entity> item in tempQueryList)
            {
                item.Entity.PostPhysicsUpdate(elapsedTime);
            }

            // Remove entities queued for removal.
            UpdateRemovedEntities();
            
            // Update the map background RenderTarget
            map.Update(elapsedTime);

            // Update the camera.
            currentCamera.Update(elapsedTime);

            // Update the HUD manager
            hudManager.Update(gameTime);

            // Update our effect.
            effect.View = Camera.ViewMatrix;

            // Set up our transform.
            if (!useBasicEffect)
            {
                // Pixels drawn per world unit when the transform matrix path is used; it is the
                // same for width and height, so world units stay square on screen.
                float zoomFactor = 90.0f;
                float zoomFactorInverse = 1.0f / zoomFactor;
                // Half the 1280x720 reference screen in world units at 90 pixels per unit:
                // 1280/90*0.5 ≈ 7.11 and 720/90*0.5 = 4.0, so the camera's view origin lands in
                // the middle of the screen.
                Vector2 baseTransform = new Vector2(1280, 720) * zoomFactorInverse * 0.5f;

                // Order is world, then shift by half the screen in world units minus half a unit,
                // then camera view, then scale to pixels; reordering moves the scale ahead of the
                // translations and the picture drifts off centre.
                transformMatrixForNonBasicEffect = effect.World *
                                                   Matrix.CreateTranslation(baseTransform.X - 0.5f, baseTransform.Y - 0.5f, 0) *
                                                   effect.View *
                                                   Matrix.CreateScale(zoomFactor);
            }
        }

        /// <summary>
        /// Setup effectsManager post fx and draw them
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Both swirl flags are sampled once up front so every branch below sees the same state
            // even if SwirlSetup changes what the effects manager reports.
            bool isSwirlStarting = effectsManager.IsSwirlStarting();
            // Read before SwirlSetup runs, so on the starting frame the swirl counts as not yet
            // active and the normal scene is drawn once before the swirl takes over.
            bool isSwirlStoppingOrStopped = !effectsManager.IsSwirlActive();

            if (isSwirlStarting)
            {
                effectsManager.SwirlSetup();
            }

            if (isSwirlStoppingOrStopped)
            {
                // Once swirl is done we can call the regular scene draw
                DrawSceneNormal(gameTime, spriteBatch);
            }
            else
            {
                // Update our render target
                effectsManager.DrawUpdatedSwirlToRT(gameTime, spriteBatch);

                // Draw
                effectsManager.DrawScreenSwirl(gameTime, spriteBatch);
            }

            // On the swirl's first frame the normal scene has just been drawn above, so the swirl
            // target is captured from that frame and the first swirl frame is drawn over it.
            if (isSwirlStarting)
            {
                // Update the swirl render target after the scene has been drawn
                effectsManager.DrawUpdatedSwirlToRT(gameTime, spriteBatch);

                // Draw first frame of swirl
                effectsManager.DrawScreenSwirl(gameTime, spriteBatch);
            }

            // The fade is a 2D overlay
            spriteBatch.Begin(SpriteSortMode.Deferred, null, pointSamplerState, null, null);
            // The fade is drawn last, in screen space, over the scene, any swirl and the HUD.
            effectsManager.DrawScreenFade(gameTime, spriteBatch);
            spriteBatch.End();
        }

        /// <summary>
        /// Draw the scene normally without any swirl
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        private void DrawSceneNormal(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Here we're going to use Deferred sorting so that! we can do our background layers then our solid sprites.
            // This could be especially useful for a whole night sky.
            SpriteSortMode sortMode = SpriteSortMode.Deferred;


            // The section of the physical tilemap that is currently visible to the player.
            Rectangle boundsInTiles = currentCamera.BoundsInTiles;


            if (effectsManager.ArePostFXEnabled)
            {
                // Render the scene into the post fx target.
                Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(postFXRT);
                // The target is larger than the screen, so the viewport limits drawing to the
                // 1280x720 region at its top left.
                Singleton<RenderManager>.Instance.GraphicsDevice.Viewport = new Viewport(0, 0, 1280, 720);
            }

            spriteBatch.Begin();
            map.DrawBackgroundParallaxLayers(gameTime, spriteBatch);
            spriteBatch.End();

            // The same flag passes in inverted and direct form to each map layer pass, so the
            // background, midground and foreground all switch together.
            bool drawnow = Singleton<DLC.DLCManager>.Instance.IsPurchased("finishedworld", false);

            // Draw background layers, through the basic effect or the transform matrix.
            if (useBasicEffect)
            {
                spriteBatch.Begin(sortMode, null, pointSamplerState, null, null, effect);
            }
            else
            {
                spriteBatch.Begin(sortMode, null, pointSamplerState, null, null, null, transformMatrixForNonBasicEffect);
            }

            map.DrawBackgroundLayers(gameTime, spriteBatch, boundsInTiles, !drawnow, drawnow);

            spriteBatch.End();

            // Draw entity shadows. We have to do this before the
            // midground effects because there are lots of tops above
            // that expect shadows to be underneath them.
            if (useBasicEffect)
            {
                spriteBatch.Begin(sortMode, null, null, null, null, effect);
            }
            else
            {
                spriteBatch.Begin(sortMode, null, null, null, null, null, transformMatrixForNonBasicEffect);
            }

            // Visible items.
            entityDrawCount = 0;
            visibleEntities.Clear();
            // Uses the exact camera bounds, unlike the wider update query, so only entities on
            // screen are drawn.
            physicsManager.QueryAABB(Camera.BoundsInMeters, ref visibleEntities);
            foreach (Core.Spatial.QuadTreeItem<Entity> item in visibleEntities)
            {
                IShadowCaster shadowCaster = item.Entity as IShadowCaster;
                if (shadowCaster != null)
                {
                    // The player is skipped here and drawn after the loop, so the player's shadow
                    // always lands above the other shadows.
                    if (!(shadowCaster is Player))
                    {
                        shadowCaster.DrawShadow(gameTime, spriteBatch);
                    }
                }
            }

            // Draw player shadow
            thePlayer.DrawShadow(gameTime, spriteBatch);
            // Shadows get their own batch with default sampling, ahead of the midground layers, so
            // tiles and tops drawn later cover them.
            spriteBatch.End();

            // Now contents.
            if (useBasicEffect)
            {
                spriteBatch.Begin(sortMode, null, pointSamplerState, null, null, effect);
            }
            else
            {
                spriteBatch.Begin(sortMode, null, pointSamplerState, null, null, null, transformMatrixForNonBasicEffect);
            }

            // Draw midground layers
            map.DrawMidgroundLayers(gameTime, spriteBatch, boundsInTiles, !drawnow, drawnow);

            foreach (Core.Spatial.QuadTreeItem<Entity> item in visibleEntities)
            {
                DLCLib.Render.IRenderable renderable = item.Entity as DLCLib.Render.IRenderable;
                if (renderable != null)
                {
                    // The player is drawn later, after the background particles, so it appears
                    // above other entities and those particles.
                    if (!(renderable is Player))
                    {
                        entityDrawCount++;
                        // Only entities actually drawn are counted; the player is drawn separately
                        // and not counted.
                        renderable.Draw(gameTime, spriteBatch);
                    }
                }
            }

            // Draw the background particle effects.
            effectsManager.DrawParticlesBackground(gameTime, spriteBatch, null);

            // Drawn after entities and background particles and before the foreground layers, so
            // foreground tiles can still cover the player.
            thePlayer.Draw(gameTime, spriteBatch);

            // Draw grindstone, don't wait til foreground
            if (Grindstone != null)
            {
                Grindstone.Draw(gameTime, spriteBatch);
            }

            // Draw a horse
            NPC horseNPC = NPCManager.GetNPCByName("horse");
            if (horseNPC != null)
            {
                horseNPC.Draw(gameTime, spriteBatch);
            }
            
            // Draw particle effects using the particle sprites.
            effectsManager.DrawParticlesForeground(gameTime, spriteBatch, null);

            map.DrawForegroundLayers(gameTime, spriteBatch, boundsInTiles, !drawnow, drawnow);

            // Miscellaneous in-world huds that are not readouts/displays
            hudManager.DrawWorldSpace( gameTime, spriteBatch );

            // Done.
            spriteBatch.End();


            if (effectsManager.ArePostFXEnabled)
            {
                // Drawing goes back to the render manager's back buffer target before the post fx
                // pass writes the captured scene into it.
                Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(Singleton<RenderManager>.Instance.BackBufferRT);
                Singleton<RenderManager>.Instance.GraphicsDevice.Viewport = new Viewport(0, 0, 1280, 720);

                // Send scene to the back buffer after passing it through
                // the post fx pipeline
                effectsManager.DrawPostFX(spriteBatch, postFXRT);
            }

            // HUD Section
            if (DLCScreenManager.Instance.IsGameplayScreenOnTop() || DLCScreenManager.Instance.IsDialogScreenOnTop())
            {
                spriteBatch.Begin(sortMode, null, pointSamplerState, null, null);

                // Snow effects draw behind health hud but on top of the scene
                thePlayer.DrawScreenSpace(gameTime, spriteBatch);
                // Drawn after the player's screen-space layer and before the HUD, so snow sits
                // above the scene but below the health readout.
                effectsManager.DrawSnowEffect(gameTime, spriteBatch);

                // Things like debug text and health hud
                hudManager.DrawScreenSpace( gameTime, spriteBatch );

                spriteBatch.End();
            }
        }

        #endregion
    }
}
