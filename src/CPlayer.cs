/*
 * Holds one connected player's identity, team, shop items and avatar, and rebuilds that avatar
 * when the team changes. SetTeam is the main path. On a real change it resets motion, and it
 * destroys the avatar when the player crosses between playing and spectating. It then spawns a
 * prefab chosen by whether this is the local player and whether the process is client, server or
 * replay playback. Playing avatars are then placed and coloured at their team's goal. Finally the
 * server rechecks team shirts and announces the change in chat, and network rates are resent.
 */
using UnityEngine;

[System.Serializable]
public class CPlayer {
	public NetworkPlayer networkPlayer;
	public Team team;
	public string nick;
	public bool isAdmin;
	public Texture flagTexture;
	public string countryCode;
	public string teamShirtsCode;
	/// <summary>
	/// Avatar currently spawned for this player; SetTeam destroys and replaces it, and a client
	/// keeps no avatar for a remote spectator.
	/// </summary>
	public GameObject @object;
	public bool exist=false;
	public bool wasKicked;
	public bool banned;
	public bool jumpStatus=false;
	public bool fireStatus=false;
	public bool hideName=false;
	/// <summary>
	/// Advanced on the server by FirstScript every frame and wrapped into the 0 to 20000 range.
	/// </summary>
	public double msec;
	public double msecReceiveTime;

	/// <summary>
	/// One flag per shop item, sized from ShopManager's item list when the player is constructed.
	/// </summary>
	public bool[] itemsAvailable;
	public int currentItem;
	public int currentShirtNumber;
	public string steamID;
	public bool headadmin;
	public int nameBannerStyle;

	/// <summary>
	/// Starts with no team and empty strings so SetTeam's nick checks treat the player as new;
	/// reading ShopManager.instance here means the shop singleton must exist before any CPlayer is
	/// built.
	/// </summary>
	public CPlayer () {
		team = Team.None;
		nick = "";
		countryCode = "";
		teamShirtsCode = "";
		currentItem = -1;
		steamID = "";
		exist = false;
		itemsAvailable = new bool[ShopManager.instance.items.Length];
		currentItem = -1;
		currentShirtNumber = 0;
	}

	/// <summary>
	/// Returns at once when the team is unchanged, so repeated calls with the same team never
	/// respawn or announce anything.
	/// </summary>
	public virtual void  SetTeam ( Team team   ){
		if (team != this.team) {
			// The previous team is kept because the spawn decisions below depend on which kind of
			// team is being left.
			var prevTeam=this.team;			this.team=team;
			if (GameManager.instance.followPlayer) {

				GameManager.instance.FollowNext();
				GameManager.instance.FollowPrev();
			
			}
			if (team==Team.Red || team==Team.Blue) {
				// Clears camera and motion on any existing hero, so a direct Red to Blue switch,
				// which keeps the same avatar, carries no knockback or speed across.
				if (@object) {
					var  heroController = @object.GetComponent("HeroController") as HeroController;
					if (heroController) {
						heroController.ResetCamera();
						heroController.knockBack = Vector3.zero;
						heroController.speedHorizontal=0;
						heroController.speedVertical=0;
					}
				}
				// A new avatar is spawned only when coming from Spec or None; Red and Blue swaps
				// reuse the avatar and are only repositioned and recoloured below.
				if (prevTeam==Team.Spec || prevTeam==Team.None) {

					if (@object) Object.Destroy(@object);
					// The local player gets an input prefab; on a client it gets a fresh view ID
					// scoped to connection 0, which on a client is the server, and the server
					// learns that ID through ChangeViewID.
					if (networkPlayer==Network.player) {
						if (Network.isClient) {
							
							@object = Object.Instantiate(GameManager.instance.heroInputClientPrefab,new Vector3(0,0,0),Quaternion.identity) as GameObject;
							@object.GetComponent<NetworkView>().viewID = Network.AllocateViewID();					
							@object.GetComponent<NetworkView>().group = 10;
							@object.GetComponent<NetworkView>().SetScope(Network.connections[0],true);
							// An empty nick means this client has not introduced itself yet. It
							// sends its nick and country, its shirts code passed through
							// StaticVariables.CipherCode, and its shop item once, then stores the
							// nick locally so later team changes skip this.
							if (nick=="") {
								NetworkManager.instance.GetComponent<NetworkView>().RPC("ChangeNick",RPCMode.Server,StaticVariables.nick, StaticVariables.countryCode, StaticVariables.steamID);
								nick=StaticVariables.nick;
								SetFlag(StaticVariables.countryCode);
								NetworkManager.instance.GetComponent<NetworkView>().RPC("Y",RPCMode.Server,StaticVariables.CipherCode(GameManager.instance.teamShirtsCode));
								GameManager.instance.RequestSetCurrentItemForPlayer(ShopManager.instance.currentItem, ShopManager.instance.currentShirtNumber);
							}
							NetworkManager.instance.GetComponent<NetworkView>().RPC("ChangeViewID",RPCMode.Server,@object.GetComponent<NetworkView>().viewID);
						} else 
							@object = Object.Instantiate(GameManager.instance.heroInputServerPrefab,new Vector3(0,0,0),Quaternion.identity) as GameObject;
						// Re-seeds the buffered ball state and the states of all playing players
						// (facing -90) from current positions, and zeroes validStateCount with a
						// threshold 0.1 seconds of network time ahead.
						if (Network.isClient && networkPlayer==Network.player) {
							if (GameManager.instance.ballObject) NetworkManager.instance.SetAllBufferedStatesForBall(GameManager.instance.ballObject.transform.position, GameManager.instance.ballObject.transform.rotation);
							for (int i=0;i<GameManager.instance.players.Length;i++) if (GameManager.instance.players[i].exist && GameManager.instance.players[i].@object) if (GameManager.instance.players[i].team==Team.Red || GameManager.instance.players[i].team==Team.Blue) NetworkManager.instance.SetAllBufferedStatesForPlayer(i, NetworkManager.instance.bufferedStates[0].players[i].position, -90);
							NetworkManager.instance.networkTimeValidTreshold=Network.time+0.1f;							             NetworkManager.instance.validStateCount = 0;						
						}
					} else if ( Network.isClient || ReplayManager.instance.isPlaying) @object = Object.Instantiate(GameManager.instance.heroModelClientPrefab,new Vector3(0,0,0),Quaternion.identity) as GameObject; else {
						@object = Object.Instantiate(GameManager.instance.heroModelServerPrefab,new Vector3(0,0,0),Quaternion.identity) as GameObject;
						@object.GetComponent<NetworkView>().group = 10;
						@object.GetComponent<NetworkView>().enabled = false;
					}
				}

				// Only the server rechecks team shirts, and it does so for every target team, None
				// included.
				if (Network.isServer) GameManager.instance.DetectTeamShirtsChange(0);

				if (@object) {
					Hero hero = @object.GetComponent(typeof(Hero)) as Hero;

					// Spawn depth comes from the own goal's z. For example, a red goal at z=20
					// gives 18.5, or 23.5 on Volleyball Small, and Penalties overrides it to 17. A
					// blue goal at z=-20 gives -18.5, or -23.5, with 32.5 on Penalties.
					float r=0;
					if (team==Team.Red) {
						r=GameManager.instance.goalRed.transform.position.z-1.5f;
						if (StaticVariables.stadiums[GameManager.instance.currentStadiumIndex]=="Volleyball Small") r+=5;
						if (StaticVariables.stadiums[GameManager.instance.currentStadiumIndex]=="Penalties") r=17;
					} else if (team==Team.Blue) {
						r=GameManager.instance.goalBlue.transform.position.z+1.5f;
						if (StaticVariables.stadiums[GameManager.instance.currentStadiumIndex]=="Volleyball Small") r-=5;
						if (StaticVariables.stadiums[GameManager.instance.currentStadiumIndex]=="Penalties") r=32.5f;
					}

					// Random x offset of up to half a unit either side, at the fixed hero height,
					// facing -90 degrees about y.
					@object.transform.position = new Vector3(Random.Range(-0.5f,0.5f),StaticVariables.heroHeight,r);
					@object.transform.rotation = Quaternion.Euler(0,-90,0);
					GameObject model = hero.heroModelObject;
					// Material properties are copied into the existing materials; a custom shirt
					// is applied only when that side has a shirt code or generated colours.
					if (team==Team.Red) {
						model.GetComponent<Renderer>().materials[0].CopyPropertiesFromMaterial(GameManager.instance.heroSideRedMaterial);
						model.GetComponent<Renderer>().materials[1].CopyPropertiesFromMaterial(GameManager.instance.heroTopDownRedMaterial);
						if (GameManager.instance.teamRedShirtCode!="" || GameManager.instance.teamRedShirtColorsDone) GameManager.instance.ChangeHeroShirt(model,true);
					} else {
						model.GetComponent<Renderer>().materials[0].CopyPropertiesFromMaterial(GameManager.instance.heroSideBlueMaterial);	
						model.GetComponent<Renderer>().materials[1].CopyPropertiesFromMaterial(GameManager.instance.heroTopDownBlueMaterial);
						if (GameManager.instance.teamBlueShirtCode!="" || GameManager.instance.teamBlueShirtColorsDone) GameManager.instance.ChangeHeroShirt(model,false);
					}
				}
			} else if (team==Team.Spec || team==Team.ReplaySpec) {
				// The spectator avatar is rebuilt when leaving Red, Blue, None or ReplaySpec, and
				// always when entering ReplaySpec during replay playback.
				if (prevTeam==Team.Red || prevTeam==Team.Blue || prevTeam==Team.None || prevTeam==Team.ReplaySpec || (team==Team.ReplaySpec && ReplayManager.instance.isPlaying)) {
					if (@object) Object.Destroy(@object);
					// Only the local player, or the viewer during playback, gets the controllable
					// spectator prefab; the server builds a server spectator object for other
					// players, and a client builds none.
					if (networkPlayer==Network.player || (team==Team.ReplaySpec && ReplayManager.instance.isPlaying)) {
						@object = Object.Instantiate(GameManager.instance.heroSpecPrefab,new Vector3(0,2,0),Quaternion.identity) as GameObject;
						@object.transform.rotation=Quaternion.Euler(0,-90,0);
						
						if (nick=="" && Network.isClient) {
							NetworkManager.instance.GetComponent<NetworkView>().RPC("ChangeNick",RPCMode.Server,StaticVariables.nick, StaticVariables.countryCode, StaticVariables.steamID);
							nick=StaticVariables.nick;
							SetFlag(StaticVariables.countryCode);
							NetworkManager.instance.GetComponent<NetworkView>().RPC("Y",RPCMode.Server,StaticVariables.CipherCode(GameManager.instance.teamShirtsCode));
							GameManager.instance.RequestSetCurrentItemForPlayer(ShopManager.instance.currentItem, ShopManager.instance.currentShirtNumber);
						}
						if (Network.isClient && networkPlayer==Network.player) {
							if (GameManager.instance.ballObject) NetworkManager.instance.SetAllBufferedStatesForBall(GameManager.instance.ballObject.transform.position, GameManager.instance.ballObject.transform.rotation);
							for (int i=0;i<GameManager.instance.players.Length;i++) if (GameManager.instance.players[i].exist && GameManager.instance.players[i].@object) if (GameManager.instance.players[i].team==Team.Red || GameManager.instance.players[i].team==Team.Blue) NetworkManager.instance.SetAllBufferedStatesForPlayer(i, NetworkManager.instance.bufferedStates[0].players[i].position, -90);
							NetworkManager.instance.networkTimeValidTreshold=Network.time+0.1f;							             NetworkManager.instance.validStateCount = 0;							
						}
					} else if (Network.isServer) {
						@object = Object.Instantiate(GameManager.instance.heroServerSpecPrefab,new Vector3(0,2,0),Quaternion.identity) as GameObject;
						@object.transform.rotation=Quaternion.Euler(0,-90,0);
					}
				}
				if (Network.isServer) GameManager.instance.DetectTeamShirtsChange(0);
			} else if (team==Team.None) { if (Network.isServer) GameManager.instance.DetectTeamShirtsChange(0); }

			// Chat announcements come only from a non-client, never for a first assignment out of
			// None and never during playback; moves to ReplaySpec or None send nothing because
			// teamName stays empty.
			if (!Network.isClient && prevTeam!=Team.None) {
				var teamName=""; 
				if (team==Team.Red) teamName="^1RED"; 
				else if (team==Team.Blue) teamName="^3BLUE"; 
				else if (team==Team.Spec) teamName="^4"+GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetStringEnglish(223); 

				if (teamName!="" && !ReplayManager.instance.isPlaying) GameManager.instance.AddCommandToChatAtServer(nick+"^0 "+GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetStringEnglish(227)+" "+teamName);

			} 
			// Rates are resent after every real team change, on client and server alike, whenever
			// a NetworkManager exists.
			if (NetworkManager.instance)  NetworkManager.instance.SendRateChanger();
		}
	}

	/// <summary>
	/// Loads Flags/ plus the code from Resources; an unknown code leaves flagTexture null while
	/// countryCode still stores the value.
	/// </summary>
	public virtual void  SetFlag ( string countryCode   ){
		this.countryCode=countryCode;
		flagTexture = Resources.Load("Flags/"+countryCode,typeof(Texture)) as Texture;
	}
}
