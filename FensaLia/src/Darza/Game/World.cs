/*
 * Builds and runs the game world node: the constructors attach it under a scaled base node in the
 * scene, load options, stack the render layers in fixed order, and, for map-reader or blank-size
 * worlds, fill a tilemap and objects with networking turned off. UpdateScale turns the scene
 * height into a per-tile scale that sets the base node, the camera offset and the visible tile
 * area. LateUpdate applies option changes that were flagged earlier, then finds the container or
 * character-select object under the mouse and fires enter/exit hooks. SetCameraTarget snaps the
 * camera to its first focus and only starts a transition for later ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;

using Microsoft.Xna.Framework;

using Color = Microsoft.Xna.Framework.Color;

using FensaLia.Graphics;
using FensaLia.Data;
using FensaLia.Nodes;
using FensaLia.Darza.Scenes;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Darza.Game.Objects.Containers;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.ParticleSystems.Effects;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Darza.Game.ParticleSystems.Weather;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Aoes;
using JalbeVia.Structures;
using JalbeVia.Data.Map;
using JalbeVia.Geometry;
using WelleMex.Packets;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Packets.Game.Client;
using JalbeVia.Maps;
using JalbeVia.Tools;

namespace FensaLia.Darza.Game
{
    public partial class World : Node
    {
    	private const float Ping_Delay = 2f;
    	private const float Collision_Buffer = 0.4f;

    	public static float WorldRotation;
    	public static float PlayerWorldRotation;

    	public readonly FensaLia.Nodes.Node BaseNode;
    	public readonly GameScene GameScene;
    	public static World Shared;
    	public static Action<int, Item> PlayerPotionItemUpdated;
    	private static Alert _alert;

    	private readonly Vector3 _baseNodePosition;
    	private readonly Stopwatch _pingStopWatch;

    	private readonly bool _allowNetworking = true;
    	
    	private readonly LockingList<ChatItem> _chatsToAdd = new LockingList<ChatItem>();
    	private readonly LockingList<Action<World>> _mainThreadActions = new LockingList<Action<World>>();
    	private readonly List<GamePoint> _moveRecords = new List<GamePoint>();
    	private readonly LockingList<GmProjectiles> _projectilesToAdd = new LockingList<GmProjectiles>();
    	private readonly LockingList<MapElement> _tilesToAdd = new LockingList<MapElement>();
    	private readonly LockingList<GmUpdate> _updatesToAdd = new LockingList<GmUpdate>();
    	private readonly LockingList<Action> _runAfterUpdate = new LockingList<Action>();
    	
    	/// <summary>
    	/// Tiles visible from top to bottom when the world auto-scales: 14 on mobile, 16 elsewhere.
    	/// UpdateScale divides the scene height by this value to get pixels per tile.
    	/// </summary>
    	private float _heightTiles = DarzaWindow.IsMobile ? 14 : 16;
    	private float _nextPingSend = -1;
    	
    	public int ClientTime = -1;
    	public int LastClientTime = -1;
    	private int _questId = -1;
    	public int UpdateId = -1;
    	public int LastUpdateId = -1;
    	public System.Collections.Generic.Dictionary<int, GameObject> Objects = new System.Collections.Generic.Dictionary<int, GameObject>(5000);
    	public System.Collections.Generic.Dictionary<int, Entity> Characters = new System.Collections.Generic.Dictionary<int, Entity>(200);
    	public System.Collections.Generic.Dictionary<int, Enemy> Enemies = new System.Collections.Generic.Dictionary<int, Enemy>(200);
    	public List<ActivatableObject> Activatables = new List<ActivatableObject>(200);
    	public List<IContainer> Containers = new List<IContainer>(200);
    	public List<GameObject> ContainerPreviewObjects = new List<GameObject>(200);
    	public Node PlayerHealthBars = new Node();
    	public Node EnemyHealthBars = new Node();
    	public Node CharacterBars = new Node();
    	public Node ShockwaveNode = new Node();
    	public List<string> RecentPlayerChats = new List<string>();
    	private int _maxRecentPlayerChats = 5;
    	
    	private bool ExpectingMapInfo = true;
    	public float WorldCos = 1;
    	public float WorldSin;
    	
    	private List<StaticObject> _removeMe = new List<StaticObject>(1000);
    	/// <summary>
    	/// The lowest possible layer value, so a tilemap using it sorts below every render layer
    	/// set up in SetupLayers. The blank-size constructor uses TilemapLayer + 20 instead.
    	/// </summary>
    	public const int TilemapLayer = int.MinValue;
    	
        /// <summary>
        /// Constant one-second pan time, exposed as a property rather than a field.
        /// </summary>
        private static float CameraPanTime {
            get { return 1f; }
        }
        private static float CameraPanBuffer {
            get { return 0f; }
        }
    	
    	public bool CameraTransitioning;
    	public CameraTargetTransition CameraTargetTransition;
    	private Vector3 _cameraTarget;
    	public GameObject CameraFocus;
    	
    	public GameObject Manipulating;
    	
    	private Option _nexusInterruption;
    	private Option _defaultCameraAngle;
    	private Option _drawShadows;
    	private Option _drawAllyBullets;
    	private Option _vsync;
    	private Option _musicVolume;
    	private Option _sfxVolume;
    	private Option _weaponVolume;
    	private Option _fixedFps;
    	private Option _capFps;
    	private Option _autoScaleWorld;
    	private Option _worldScale;
    	private Option _drawChatBox;
    	private Option _showTradeRequests;
    	private Option _muteGame;
    	private Option _hidePlayers;
    	private Option _hiddenOpacity;
    	private Option _allyProjectileOpacity;
    	private Option _showOutline;
    	private Option _showGlow;
    	private Option _glowStrength;
    	private Option _setCursor;
    	private Option _setFullscreen;
    	private Option _setBackgroundFps;
    	private Option _cameraSensitivity;
    	private Option _censorChat;
    	private Option _renderResolution;
    	private Option _showHitEffects;
    	private Option _showSplashEffects;
    	private Option _showWeather;
    	private Option _uiOffsetRight;
    	private Option _uiOffsetLeft;
    	private Option _drawObjectNames;
    	private Option _outlineCorners;
    	private Option _smoothPopin;
    	private Option _toggleInventory;
    	private Option _drawQuestArrow;
    	private Option _questArrowScale;
    	private Option _closeMenusOnDamage;
    	
    	private bool[,] _walls;
    	private StaticObject[,] _collisionMap;
    	private StaticObject[,] _collisionMap3D;
    	private Entity[] _characters;
    	private Enemy[] _enemies;
    	private string _currentBiome;
    	private BiomeDisplay _currentBiomeDisplay;
    	private TileData _currentTile;
    	private WorldDisplay _currentWorldDisplay;
    	private WorldPopup _currentWorldPopupDisplay;
    	private GmDeath _deathInfo;
    	private GameObject PlayerGravestone;
    	private string _previousBiome;
    	private WeatherSystem _weatherSystem;
    	private bool PlayerDead;
    	private DateTime _nextBiomeDisplay;
    	
    	private bool _glowStrengthChanged;
    	private bool _hallucinating;
    	private bool _hidePlayersChanged;
    	private bool _allyProjectileOpacityChanged;
    	private bool _drawObjectNamesChanged;
    	private GamePoint _lastRecordedPosition;
    	private object _nextTooltip;
    	private bool _nextCloseOnNextTouch;
    	private bool _scaleChanged;
    	private bool _showGlowChanged;
    	private bool _showOutlineChanged;
    	private bool _showUI;
    	private bool _tooltipChanging;
    	private TradeMenu _tradeMenu;
    	private bool _uiHidden;
    	private bool _uiHiddenChanged;
    	private GameObject ClosestContainerToMouse;
    	
    	public Tooltip CurrentTooltip;
    	public GmMapInfo MapInfo;
    	public Minimap Minimap;
    	public Player Player;
    	public GameObject Quest;
    	public Tilemap Tilemap;
    	public string Name;
    	public bool Space;
    	
    	#region Initialization
    	/// <summary>
    	/// Network-driven world. The static rotation and the static alert are reset because they
    	/// outlive any single World. LoadOptions must run before SetupLayers, because SetupLayers
    	/// reads _drawShadows.
    	/// </summary>
    	public World(Nodes.Scene scene) {
    		WorldRotation = 0f;

    		GameScene = (GameScene)scene;

            LoadOptions();

    		BaseNode = new Nodes.Node();
    		_baseNodePosition = BaseNode.Position;
    		scene.AddChild(BaseNode);
    		BaseNode.AddChild(this);
    		
    		_pingStopWatch = new Stopwatch();

    		UpdateScale(scene.Size);

    		SetupLayers();
            SetupCapacityContainer();
            _alert?.Close();
            _alert = null;
    	}
    	
    	/// <summary>
    	/// Offline world built from a map reader, with networking disabled. Tiles go into the
    	/// tilemap, objects get sequential ids from 0, and the world is shifted so the map centre
    	/// sits at the base node's origin.
    	/// </summary>
    	public World(Nodes.Scene scene, IMapReader rdr) {
    		_allowNetworking = false;
    		
            LoadOptions();
    		
    		BaseNode = new Nodes.Node();
    		_baseNodePosition = BaseNode.Position;
			scene.AddChild(BaseNode);
    		BaseNode.AddChild(this);
			UpdateScale(scene.Size);
    		
    		SetupLayers();
    		SetWorldRotation(0f);
    		
    		int w = rdr.GetWidth();
    		int h = rdr.GetHeight();
    		
    		MapInfo = new GmMapInfo() { Width = w, Height = h };
    		
    		NewWorld();
			
			MapElement[,] tiles = rdr.GetTiles();
			// A map element can be returned for several cells. It is marked by its own X,Y origin,
			// so it goes to UpdateTiles only once. For example, a 2x2 element at (3,4) found again
			// at cell (4,4) is skipped there.
			bool[,] seen = new bool[w, h];
			
    		for(int y = 0; y < h; y++)
    			for(int x = 0; x < w; x++) {
    				MapElement t = tiles[x, y];
    				if(seen[(int)t.X, (int)t.Y])
    					continue;
    				seen[(int)t.X, (int)t.Y] = true;
    				Tilemap.UpdateTiles(t.X, t.Y, t.Width, t.Height, t.Type);
    			}

            Tilemap.Layer = TilemapLayer;
            // Integer division, so an odd width such as 65 gives a focus of 32.
            Tilemap.FocusX = w / 2;
            Tilemap.FocusY = h / 2;
			
			int uid = 0;
			foreach(MapElement o in rdr.GetObjects()) {
				GameObject go = GameObject.Create(o.Type);
				// The +0.5 places each object at the centre of its tile rather than at the corner.
				go.Position = new Vector3(o.X + 0.5f, o.Y + 0.5f, 0);
				go.GameId = uid++;
				AddSortObject(go);
			}
			
			// Centres the map on the origin. For example, a 64x64 map is moved to (-32,-32).
			Position = new Vector3(-w / 2f, -h / 2f, 0f);
			_walls = new bool[w, h];

			SoundManager.Play("Menu", true);
    	}
    	
    	/// <summary>
    	/// Empty offline world of w by h tiles with no objects. It does not reset WorldRotation or
    	/// the alert, and it does not call SetWorldRotation.
    	/// </summary>
    	public World(Nodes.Scene scene, int w, int h) {
    		_allowNetworking = false;
    		
            LoadOptions();
    		
    		BaseNode = new Nodes.Node();
			scene.AddChild(BaseNode);
    		BaseNode.AddChild(this);
			UpdateScale(scene.Size);
    		
    		SetupLayers();
    		
    		MapInfo = new GmMapInfo() { Width = w, Height = h };
    		
    		NewWorld();

            Tilemap.Layer = TilemapLayer + 20;
            Tilemap.FocusX = w / 2;
            Tilemap.FocusY = h / 2;
			
			Position = new Vector3(-w / 2f, -h / 2f, 0f);
			_walls = new bool[w, h];
    	}
    	
    	/// <summary>
    	/// False when no shared world exists, because the lifted comparison of a null rank with 4
    	/// is false. Otherwise true for a player rank of 4 or higher.
    	/// </summary>
    	public static bool Admin {
    		get { return Shared?.Player.Rank >= 4; }
    	}
    	
        private void SetupCapacityContainer() {
            CapacityContainer.Create<HitEffect>(Capacity.Hit_Effects);
            CapacityContainer.Create<ObjectMessage>(Capacity.Damage_Text);
            CapacityContainer.Create<SplashEffect>(Capacity.Splash_Effects);
        }

    	public WeatherSystem WeatherSystem {
    		get {
    			return _weatherSystem;
    		}
    		set {
    			// Local helper. It stores the new value and, unless that value is null, hides it
    			// according to the weather preference and attaches it to the top particle layer.
    			void SetWeatherSystem() {
	    			_weatherSystem = value;
	    			if(_weatherSystem != null) {
	    				_weatherSystem.Hidden = !Prefs.show_weather;
	    				TopParticleLayer.AddChild(_weatherSystem);
	    			}
    			}
    			
    			// The old system is either detached at once (ForceRemove) or told to Stop and left
    			// in place. Assigning null therefore only retires the old system.
    			if(_weatherSystem != null) {
    				if(_weatherSystem.ForceRemove)
    					_weatherSystem.RemoveFromParent();
    				else
    					_weatherSystem.Stop(null);
    				SetWeatherSystem();
    			} else {
    				SetWeatherSystem();
    			}
    		}
    	}
    	#endregion Initialization

        public static event Action<Player> PlayerCreated;

    	#region Rendering
		public AoeObjectLayer AoeObjectLayer;
        public GameObjectLayer FlatGroundLayer;
    	public Node ShadowLayer;
    	public Node HealthBarLayer;
        public GameObjectLayer NameLayer;
    	public GameObjectLayer BottomParticleLayer;
        public GameObjectLayer GameObjectLayer;
		public GameObjectLayer TopParticleLayer;
        public GameObjectLayer StatusEffectLayer;
        public GameObjectLayer ObjectTextLayer;
        public GameObjectLayer ChatBoxLayer;

    	public const int FlatGroundId = -12;
    	public const int ShadowLayerId = -11;
    	public const int AoeObjectLayerId = -10;
    	public const int HealthBarLayerId = -9;
    	public const int NameLayerId = -8;
    	public const int BottomParticleLayerId = -7;
    	public const int GameObjectLayerId = 1;
		public const int TopParticleLayerId = 7;
    	public const int StatusEffectLayerId = 8;
    	public const int ObjectTextLayerId = 9;
    	public const int ChatBoxLayerId = 10;
    	
    	/// <summary>
    	/// Children are sorted by their Layer values, so the *LayerId constants decide the stacking
    	/// order, not the order of AddChild. ShockwaveNode is added first and keeps the default
    	/// layer of a new Node.
    	/// </summary>
    	private void SetupLayers() {
    		AddChild(ShockwaveNode);

    		SortFunction = SortFunction.Layer;
    		
			AoeObjectLayer = new AoeObjectLayer() { Layer = AoeObjectLayerId };
            AddChild(AoeObjectLayer);
			
            FlatGroundLayer = new GameObjectLayer() { Layer = FlatGroundId };
            AddChild(FlatGroundLayer);
            
            ShadowLayer = new Node() { Layer = ShadowLayerId };
			// _drawShadows may not have been loaded yet, and in that case the shadow layer keeps
			// its default visibility.
			if(_drawShadows != null)
				ShadowLayer.Hidden = !_drawShadows.GetValue<bool>();
			AddChild(ShadowLayer);
            
            HealthBarLayer = new CroppedObjectLayer() { Layer = HealthBarLayerId };
            AddChild(HealthBarLayer);
            
            NameLayer = new GameObjectLayer() { Layer = NameLayerId };
            AddChild(NameLayer);
        	
            BottomParticleLayer = new GameObjectLayer() { Layer = BottomParticleLayerId };
            AddChild(BottomParticleLayer);
            
            GameObjectLayer = new GameObjectLayer() { Layer = GameObjectLayerId };
            AddChild(GameObjectLayer);
            
            TopParticleLayer = new GameObjectLayer() { Layer = TopParticleLayerId };
            AddChild(TopParticleLayer);
            
            StatusEffectLayer = new GameObjectLayer() { Layer = StatusEffectLayerId };
            AddChild(StatusEffectLayer);
            
            ObjectTextLayer = new GameObjectLayer() { Layer = ObjectTextLayerId };
            AddChild(ObjectTextLayer);
            
            ChatBoxLayer = new GameObjectLayer() { Layer = ChatBoxLayerId };
            AddChild(ChatBoxLayer);
    	}
    	/// <summary>
    	/// Returns the circle so the caller can adjust it after it has been placed on the AoE
    	/// layer.
    	/// </summary>
    	public AoeCircle AddAoeCircle(Vector3 position, float radius, Color color, float lifeTime) {
    		AoeCircle aoe = new AoeCircle() { Position = position, Radius = radius, Color = color, LifeTime = lifeTime };
			AoeObjectLayer.AddChild(aoe);
    		return aoe;
    	}
    	public void AddAoeRectangle(Vector3 position, float width, float height, Color color) {
			AoeRectangle aoe = new AoeRectangle() { Position = position, Width = width, Height = height, Color = color };
			// Random orientation anywhere in a full turn (0 to 2π radians), so repeated rectangles
			// do not line up.
			aoe.Rotation = dRandom.NextFloat(0, 2 * (float)Math.PI);
			AoeObjectLayer.AddChild(aoe);
    	}
    	
    	public override void SceneResized(int width, int height) {
    		base.SceneResized(width, height);
    		UpdateScale(new Vector2(width, height));
    	}
    	
    	/// <summary>
    	/// Changes the zoom by tile count and applies it at once through the current scene size.
    	/// </summary>
    	public void SetHeightTiles(float amount) {
    		_heightTiles = amount;
    		UpdateScale(Scene.Size);
    	}
    	
    	/// <summary>
    	/// Works out pixels per tile from the scene height. For example, a 1280x720 scene with 16
    	/// height tiles gives 45, and TilesSize becomes about 28.4 by 16. If auto-scaling is off
    	/// and not forced, the preference world_scale is used instead: a value of 40 gives 18 tiles
    	/// of height.
    	/// </summary>
    	public void UpdateScale(Vector2 size) {
    		float scale = size.Y / _heightTiles;
    		BaseNodeScale = Prefs.auto_scale_world || ForceAutoScale ? scale : Prefs.world_scale;
			BaseNode.Scale = Prefs.auto_scale_world || ForceAutoScale ? new Vector3(scale) : new Vector3(Prefs.world_scale);
			// The camera offset is given in tiles, so it is multiplied by the scale to shift the
			// base node by the matching number of pixels.
			baseNodeOffsetPosition = new Vector3(_baseNodePosition.X, _baseNodePosition.Y - Camera_Offset_Amount * BaseNodeScale, _baseNodePosition.Z);
			SetBaseNodeOffset();
			
			float heightTiles = size.Y / BaseNodeScale;
			float widthTiles = size.X / BaseNodeScale;
    		TilesSize = new Vector2(widthTiles, heightTiles);
    		
    		// Passes the base node's X scale to the AoE scaling, which keeps it in step with the
    		// world zoom.
    		Aoes.SetScales(BaseNode.Scale.X);
    	}
    	
    	public float BaseNodeScale;
    	public bool ForceAutoScale;
    	public bool CameraOffset;
    	public Vector2 TilesSize;
    	/// <summary>
    	/// Offset target for the base node, rebuilt on every rescale from the position recorded at
    	/// construction.
    	/// </summary>
    	Vector3 baseNodeOffsetPosition;
    	
    	/// <summary>
    	/// Only raises a flag. LateUpdate applies the new alpha to the game UI on its next pass.
    	/// </summary>
    	private void UpdateUIHidden(bool hidden) {
    		_uiHiddenChanged = true;
    		_uiHidden = hidden;
    	}
    	
    	public void DrawGameObjects(GameRenderer renderer) {
    	}
    	
    	#endregion Rendering
    	
    	protected override void DrawChildren(GameRenderer renderer, float alpha) {
    		base.DrawChildren(renderer, alpha);
    	}
    	
    	#region Update
    	/// <summary>
    	/// Option handlers only set *Changed flags. The work is done here once per frame, and each
    	/// flag is cleared before its work so the work runs once. Shader updates for glow are
    	/// skipped entirely when fast graphics are on.
    	/// </summary>
    	public override void LateUpdate(ClientTime time) {
    		base.LateUpdate(time);
    		
    		if(_scaleChanged) {
    			_scaleChanged = false;
    			UpdateScale(Scene.Size);
    		}
    		
    		if(_hidePlayersChanged) {
    			_hidePlayersChanged = false;
    			foreach(Entity e in GetCharacters())
    				if(e is Character c)
    					c.SetHidden(!c.Locked && Prefs.hide_players);
    		}
    		
    		if(_drawObjectNamesChanged) {
    			_drawObjectNamesChanged = false;
    			foreach(GameObject go in GetGameObjects())
    				if(go.Label != null)
    					go.Label.Hidden = !Prefs.draw_object_names;
    		}
    		
    		if(_uiHiddenChanged) {
    			_uiHiddenChanged = false;
    			float alpha = _uiHidden ? 0f : 1f;
    			if(GameScene != null)
    				GameScene.GameUI.Alpha = alpha;
    		}
    		
    		if(_showOutlineChanged) {
    			_showOutlineChanged = false;
    			DarzaWindow.GameObjectShader.Parameters["RenderOutlines"].SetValue(Prefs.show_outline);
    		}
    		
    		if(_showGlowChanged) {
    			_showGlowChanged = false;
    			if(!GameRenderer.Fast_Graphics)
    				DarzaWindow.GameObjectShader.Parameters["RenderGlow"].SetValue(Prefs.show_glow);
    		}
    		
    		if(_glowStrengthChanged) {
    			_glowStrengthChanged = false;
    			if(!GameRenderer.Fast_Graphics)
    				DarzaWindow.GameObjectShader.Parameters["GlowOpacity"].SetValue(Prefs.glow_strength * Prefs.glow_multiplier);
    		}
    		
    		// Everything after this point needs the scene, for the mouse position.
    		if(Scene == null)
    			return;
    		Vector2 mouse = Scene.GetMousePosition();
    		GameObject newClosest = null;
    		{
    			float currentDistance = 10000f;
    			// The result is the last preview object, in list order, whose scaled box contains
    			// the mouse. It is not the nearest one, even though the loop records a distance.
    			foreach(GameObject go in ContainerPreviewObjects) {
    				// Preview entries are resolved again by GameId, so entries whose object is
    				// gone from the world are skipped.
    				GameObject gameObject = GetGameObject(go.GameId);
    				if(gameObject != null) {
    					Sprite currentSprite = gameObject.CurrentAnimation.Current;
    					// The X pivot centres the box on the object. The Y pivot lifts it by 1.25
    					// pixels of the sprite's own height, measured in scaled size.
    					Vector2 objectPivot = new Vector2(0.5f, 1.25f / (float)currentSprite.Coords.Height);
    					// The hit box is enlarged to 125% of the object's scaled size.
    					Vector2 objectSize = gameObject.Size * gameObject.ExactScale.X * 1.25f;
    					Vector2 newPivot = objectSize * objectPivot * -1f;
    					Vector3 newPos = gameObject.ExactPosition + new Vector3(newPivot.X, newPivot.Y, 0);
    					Rectangle bounds = new Rectangle((int)newPos.X, (int)newPos.Y, (int)objectSize.X, (int)objectSize.Y);
    					
    					GamePoint l = new GamePoint(newPos.X, newPos.Y);
    					GamePoint c = new GamePoint(mouse.X, mouse.Y);
    					// This is the distance from the box's corner (newPos) to the mouse, not
    					// from the object's centre.
    					float newDistance = l.Distance(c);
    					
    					if(bounds.Contains(mouse.X, mouse.Y)) {
    						newClosest = gameObject;
    						currentDistance = newDistance;
    					}
    				}
    			}
    			// A hit is dropped again if the mouse is farther from the box corner than twice
    			// the object's scaled width. For example, a width of 40 sets the limit at 80.
    			if(newClosest != null) {
    				Vector2 newClosestSize = newClosest.Size * newClosest.ExactScale.X * 2f;
    				if(currentDistance > newClosestSize.X) {
    					newClosest = null;
    				}
    			}
    			if(ClosestContainerToMouse != newClosest) {
    				GameObject temp = ClosestContainerToMouse;
    				// Hover is set only on Container and SelectCharacter types. Other preview
    				// objects still change the closest object and receive the enter/exit hooks.
    				if(temp is Container || temp is SelectCharacter)
    			    	temp.Hovered = false;
    				if(newClosest is Container || newClosest is SelectCharacter)
    			    	newClosest.Hovered = true;
    				ClosestContainerToMouse = newClosest;
    				ClosestContainerToMouseChanged(newClosest, temp);
    			}
    		}
    	}
    	
    	/// <summary>
    	/// The enter hook runs on the new object before the exit hook runs on the old one, and
    	/// either may be null.
    	/// </summary>
    	public void ClosestContainerToMouseChanged(GameObject closest, GameObject previous) {
    		if(closest != null)
    			closest.OnClosestMouseEnter();
    		if(previous != null)
    			previous.OnClosestMouseExit();
    	}
    	
    	/// <summary>
    	/// Does nothing outside a GameScene, or when the target is already the focus. The time is
    	/// stored as both the total and the remaining transition time, and the rotation is stored
    	/// as given, with -1 as its default.
    	/// </summary>
    	public void SetCameraTarget(GameObject go, CameraTargetTransition transition, float time, float buffer, float rotation = -1) {
    		if(Scene == null)
    			return;
    		if(!(Scene is GameScene))
    			return;
    		
    		if(CameraFocus == go) {
    			return;
    		}
    		
    		CameraTransitionTime = time;
    		CurrentCameraTransitionTime = CameraTransitionTime;
    		CurrentCameraAngle = rotation;
    		
    		// The buffer is used only by fade transitions. Other kinds keep the previous
    		// FadeBuffer.
    		if(transition == CameraTargetTransition.Fade)
    			FadeBuffer = buffer;
    		
    		// With no previous focus the camera target snaps straight to the object's position. A
    		// transition is flagged only when the focus moves from one object to another.
    		if(CameraFocus == null)
    			_cameraTarget = go.Position;
    		else {
    			CameraTransitioning = true;
    			CameraTargetTransition = transition;
    		}
    		
    		CameraFocus = go;
    	}
    	#endregion Update
    }
}
