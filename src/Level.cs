/*
 * Runs one two-player round after another on a grid: a release dismisses the splash, Init lays out
 * players, tiles and mirrored blocks, touches on each half of the screen steer one player, and End
 * plays the results screen until a touch restarts. SetModifiers picks board size and block count
 * on every Init. The flags started, over, splashExiting and onEndScreen decide which handlers act;
 * Init sets started, End sets over, and Restart clears over just before Init runs again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Level : Singleton<Level> {

	public float gridSize;
	public Vector2 gridDimensions;
	public bool randomBoardSize = false;
	public bool randomBlockCount = false;
	public ParticleSystem topParticles;
	public ParticleSystem botParticles;

	public Player player1;
	public Vector2 player1StartPosition;
	public Vector2 player1StartDirection;
	public Player player2;
	public Vector2 player2StartPosition;
	public Vector2 player2StartDirection;
	private Player winningPlayer;

	public float restartDelay;
	
	/// <summary>
	/// Finger id claimed by each player for its current gesture, or -1 when free; a finger is
	/// released as soon as it produces a swipe, tap or end, so one gesture yields at most one
	/// action.
	/// </summary>
	private int p1Finger = -1;
	private int p2Finger = -1;
	private Vector2 p1FingerStart;
	private Vector2 p2FingerStart;
	/// <summary>
	/// Swipe threshold as a fraction of screen width: on a 1080 pixel wide screen a finger must
	/// move more than 32.4 pixels before TouchMove turns it into a move.
	/// </summary>
	private float tapRange = .03f;

	public bool started = false;
	public bool over = false;
	public bool splashExiting = false;
	public bool inSplash = false;
	public bool urlOpened = false;
	private bool onEndScreen = false;

	private List<Entity> blocks;
	public GameObject block;
	public float[] minBlocksRange;
	public float[] maxBlocksRange;
	public int minBlocks;
	public int maxBlocks;
	public float fadeTime;
	public float freezeTime;
	public float kickback;

	public Animator[] splashAnimators;

	public Entity botWinText;
	public Entity botLoseText;
	public Entity botDrawText;
	public Entity topWinText;
	public Entity topLoseText;
	public Entity topDrawText;
	public float textDelta;
	private Vector3 topTextOrigin;
	private Vector3 topTextDestination;
	private Vector3 botTextOrigin;
	private Vector3 botTextDestination;
	public AnimationCurve bounceStart;
	public AnimationCurve bounceEnd;

	public float startTime = 0f;
	public float timeToNinja;
	public float initTime = 0f;
	public bool inputReceived = false;

	public float logFrameRate;
	private float frameTimer = 0f;
	private int frames = 0;

	public float intialFlashInterval;
	private float flashInterval;
	public float flashIntervalMultiplier;
	private float flashTimer = 0f;
	private int playerToFlash;

	protected Level() {}
	
	private void Awake()
	{
		Application.targetFrameRate = 120;
		Modifiers.LoadModifiers();
	}

	void Start()
	{
		InputHandler.Instance.TouchStart += TouchStart;
		InputHandler.Instance.TouchMove += TouchMove;
		InputHandler.Instance.TouchEnd += TouchEnd;
		InputHandler.Instance.TouchTap += TouchTap;

		// Every entity starts at zero scale so nothing shows behind the splash until Init scales
		// them back up to one.
		Entity[] entities = FindObjectsOfType(typeof(Entity)) as Entity[];
		foreach(Entity e in entities)
		{
			e.Scale(Vector3.zero, 0f, 0f, Level.Instance.bounceEnd);
			e.transform.localScale = Vector3.zero;
		}
		Modifiers.LoadPreset("Presets/simple");

		inSplash = true;

		// The top text slides down by textDelta on the end screen and the bottom text slides up;
		// Restart slides them back to these origins.
		if(topDrawText){
			topTextOrigin = topDrawText.transform.position;
			topTextDestination = topTextOrigin - (Vector3.up * textDelta);
		}
		if(botDrawText){
			botTextOrigin = botDrawText.transform.position;
			botTextDestination = botTextOrigin + (Vector3.up * textDelta);
		}
	}

	void Update()
	{

		frameTimer += Time.deltaTime;
		frames++;

		if(frameTimer >= logFrameRate){
			frameTimer = 0f;
			frames = 0;
		}

		if(started == false || over == true) return;

		if(Input.GetKeyDown("1")){
			Tap(1, Vector2.zero);
		}

		if(Input.GetKeyDown("2")){
			Tap(2, Vector2.zero);
		}

	}

	public void SetModifiers(){
		Vector2 oldGridDimensions = gridDimensions;
		// An unmatched board_size value leaves the grid as it was. With randomBoardSize the odds
		// are 50% 3x3, 45% 4x4 and 5% 5x5.
		if(randomBoardSize == false) {
			switch(Modifiers.GetModifier("board_size")){
			case "3":
				this.gridDimensions = new Vector2(3,3);
				break;
			case "4":
				this.gridDimensions =  new Vector2(4,4);
				break;
			case "5":
				this.gridDimensions = new Vector2(5,5);
				break;
			}
		} else {
			float val = Random.value;
			if(val < 0.5f) {
				this.gridDimensions = new Vector2(3,3);
			}
			else if(val < 0.95f){
				this.gridDimensions =  new Vector2(4,4);
			}
			else {
				this.gridDimensions = new Vector2(5,5);
			}
		}

		if(gridDimensions != oldGridDimensions){
			GetComponent<TileGrid>().UpdateTiles();
		}

		// Block bounds are fractions of the tile count rounded down: 16 tiles and a range entry of
		// 0.3 give floor(4.8) = 4. An unmatched blocks value keeps the previous bounds; the random
		// branch picks each tier about a third of the time.
		int totalTiles = ((int)gridDimensions.x) * ((int)gridDimensions.y); 

		if(randomBlockCount == false){
			switch(Modifiers.GetModifier("blocks")){
			case "few":
				this.minBlocks = Mathf.FloorToInt(totalTiles * minBlocksRange[0]);
				this.maxBlocks = Mathf.FloorToInt(totalTiles * maxBlocksRange[0]);
				break;
			case "medium":
				this.minBlocks = Mathf.FloorToInt(totalTiles * minBlocksRange[1]);
				this.maxBlocks = Mathf.FloorToInt(totalTiles * maxBlocksRange[1]);
				break;
			case "lots":
				this.minBlocks = Mathf.FloorToInt(totalTiles * minBlocksRange[2]);
				this.maxBlocks = Mathf.FloorToInt(totalTiles * maxBlocksRange[2]);
				break;
			case "off":
				this.minBlocks = 0;
				this.maxBlocks = 0;
				break;
			}
		} else {
			float val = Random.value;
			if(val < .33f){
				this.minBlocks = Mathf.FloorToInt(totalTiles * minBlocksRange[0]);
				this.maxBlocks = Mathf.FloorToInt(totalTiles * maxBlocksRange[0]);
			} else if (val < .66f){
				this.minBlocks = Mathf.FloorToInt(totalTiles * minBlocksRange[1]);
				this.maxBlocks = Mathf.FloorToInt(totalTiles * maxBlocksRange[1]);
			} else {
				this.minBlocks = Mathf.FloorToInt(totalTiles * minBlocksRange[2]);
				this.maxBlocks = Mathf.FloorToInt(totalTiles * maxBlocksRange[2]);
			}
		}
	}

	private IEnumerator StartGame(float wait){
		inSplash = false;
		yield return new WaitForSeconds(wait);
		Init();
	}

	public void Init()
	{

		SetModifiers();

		initTime = Time.time;

		player1.Respawn();
		player1.Flash();
		player1.Init(); 
		player1.ShowShadow();
		// Players start in opposite corners, on a 4x4 board (3,0) and (0,3), recomputed each round
		// because the board size may have changed.
		player1StartPosition = new Vector2(gridDimensions.x - 1, 0);
		player1.MoveToGridPosition(player1StartPosition);
		player1.SetDirection(player1StartDirection);
		player1.Scale(Vector3.zero, 0f, 0f, Interpolation.IdentityTimewarp);
		p1Finger = -1;

		player2.Respawn();
		player2.Flash();
		player2.Init(); 
		player2.ShowShadow();
		player2StartPosition = new Vector2(0, gridDimensions.y - 1);
		player2.MoveToGridPosition(player2StartPosition);
		player2.SetDirection(player2StartDirection);
		player2.Scale(Vector3.zero, 0f, 0f, Interpolation.IdentityTimewarp);
		p2Finger = -1;

		GameObject[] tiles = GameObject.FindGameObjectsWithTag("GridTile");
		foreach(GameObject tile in tiles) {
			tile.GetComponent<Entity>().Respawn();
		}

		GameObject[] blocks = GameObject.FindGameObjectsWithTag("Block");
		foreach(GameObject _block in blocks) {
			Destroy(_block);
		}

		List<Vector2> possibleBlocks = new List<Vector2>();
		for(int x = 0; x < gridDimensions.x; x++){
			for(int y = 0; y < gridDimensions.y; y++){
				Vector2 tempPos = new Vector2(x, y);
				if(tempPos != player1StartPosition && tempPos != player2StartPosition)
				{
					possibleBlocks.Add(tempPos);
				}
			}
		}

		// Random.value can reach 1, so the count runs from minBlocks up to a rare maxBlocks; with
		// min 2 and max 5 a value of 0.5 gives 2 + 1 = 3. The modulo below keeps the index in
		// range for that same value of 1.
		int blocksToPlace = minBlocks + Mathf.FloorToInt(Random.value * (maxBlocks - minBlocks));

		this.blocks = new List<Entity>();
		while(this.blocks.Count < blocksToPlace)
		{
			int index = Mathf.FloorToInt(Random.value * possibleBlocks.Count) % possibleBlocks.Count;
			Vector2 blockPos = possibleBlocks[index];
			possibleBlocks.RemoveAt(index);
			SpawnBlock(blockPos);
			this.blocks[this.blocks.Count-1].transform.localScale = Vector3.zero;
			
			// Each block is mirrored through the board centre to (w-1-x, h-1-y); on 4x4, (1,0)
			// pairs with (2,3). The centre of an odd board mirrors onto itself and was already
			// removed, so it gets one block; a pair can overshoot blocksToPlace by one.
			Vector2 otherPos = new Vector2();
			otherPos.x = gridDimensions.x - 1 - blockPos.x;
			otherPos.y = gridDimensions.y - 1 - blockPos.y;
			if(possibleBlocks.IndexOf(otherPos) != -1)
			{
				SpawnBlock(otherPos);
				this.blocks[this.blocks.Count-1].transform.localScale = Vector3.zero;
				possibleBlocks.Remove(otherPos);
			}
		}

		Entity[] entities = FindObjectsOfType(typeof(Entity)) as Entity[];
		foreach(Entity e in entities)
		{
			// Each entity scales in over a quarter of restartDelay after a random delay of up to a
			// tenth of it, so the board pops in unevenly.
			float randomDelay = Random.value * (restartDelay * 0.1f);
			e.Scale(Vector3.one, restartDelay * 0.25f, randomDelay, Level.Instance.bounceEnd);
		}
		
		playerToFlash = Mathf.FloorToInt(Random.value * 2);
		flashTimer = -timeToNinja;

		AudioController.Instance.Play("game_start");

		// started is set last, once the board is built, so the handlers and Update stay idle until
		// then; clearing inputReceived lets the next touch record startTime.
		started = true;
		inputReceived = false;
		flashInterval = intialFlashInterval;
	}

	public void SpawnRandomBlock(){
		// Candidate cells exclude live blocks and both players' current cells; dead blocks stay in
		// the list but no longer occupy their cell.
		List<Vector2> possibleBlocks = new List<Vector2>();
		for(int x = 0; x < gridDimensions.x; x++){
			for(int y = 0; y < gridDimensions.y; y++){
				Vector2 tempPos = new Vector2(x, y);
				
				bool occupied = false;
				foreach(Entity block in blocks){
					if(block.dead == false && block.GetGridPosition() == tempPos){
						occupied = true;
						break;
					}
				}
				
				if(occupied == true) {
					continue;
				}
				
				if(tempPos != player1.GetGridPosition() && tempPos != player2.GetGridPosition())
				{
					possibleBlocks.Add(tempPos);
				}
			}
		}

		int index = Mathf.FloorToInt(Random.value * possibleBlocks.Count) % possibleBlocks.Count;
		Vector2 blockPos = possibleBlocks[index];
		SpawnBlock(blockPos);
	}

	public void SpawnBlock(Vector2 position){
		GameObject block = Instantiate(this.block) as GameObject;
		Entity entity = block.GetComponent<Entity>();
		entity.MoveToGridPosition(position);
		blocks.Add(entity);
		if(Modifiers.CheckModifier("invis_blocks", "on")) entity.Hide();
		if(Modifiers.CheckModifier("block_hp", "2")) entity.hitPoints = 2;
	}

	public void End(int player)
	{
		// over is set at once so any later call returns at this guard until Restart clears it.
		if(started == false || over == true) return;

		this.over = true;

		this.winningPlayer = player == 1 ? player1 : player2;

		Entity[] entities = FindObjectsOfType(typeof(Entity)) as Entity[];
		foreach(Entity e in entities)
		{
			// Other entities shrink out starting halfway through restartDelay plus up to a tenth
			// more; entities already scaling and the winner are left alone.
			float randomDelay = restartDelay * 0.5f + Random.value * (restartDelay * 0.1f);

			if(e.IsScaling() == false && e != winningPlayer) e.Scale(Vector3.zero, restartDelay * 0.25f, randomDelay, Level.Instance.bounceStart);
		}

		if(Modifiers.CheckModifier("invis_blocks", "on")){
			foreach(Entity block in blocks){
				if(block.dead == false){
					block.Show();
				}
			}
		}

		player1.Flash();
		player2.Flash();

		StartCoroutine(EndScreen());

	}

	/// <summary>
	/// With restartDelay 2 the end sound plays at 1.2 s, and at 2.0 s the winner moves to the
	/// centre and doubles in size over 0.6 s while the result texts slide in.
	/// </summary>
	private IEnumerator EndScreen() {
		yield return new WaitForSeconds(restartDelay * 0.6f);
		
		AudioController.Instance.Play("game_end");
		winningPlayer.HideShadow(restartDelay * 0.2f);
		yield return new WaitForSeconds(restartDelay * 0.4f);
		
		float centerTime = restartDelay * 0.3f;
		winningPlayer.SmoothTranslate(new Vector3(0f, 0f, winningPlayer.transform.position.z), centerTime);
		winningPlayer.Scale(Vector3.one * 2f, centerTime, 0f, Interpolation.SineSlowStartEnd);

		Entity botText = null;
		Entity topText = null;

		// The winner is credited only if not dead, otherwise both halves show the draw text;
		// Restart repeats this choice, so the two must stay in step.
		if(winningPlayer == player1 && player1.dead == false){
			botText = botWinText;
			topText = topLoseText;
		} else if (winningPlayer == player2 && player2.dead == false){
			botText = botLoseText;
			topText = topWinText;
		} else {
			botText = botDrawText;
			topText = topDrawText;
		}

		if(botText) {
			botText.gameObject.SetActive(true);
			botText.SmoothTranslate(botTextDestination, centerTime);
		}

		if(topText) {
			topText.gameObject.SetActive(true);
			topText.SmoothTranslate(topTextDestination, centerTime);
		}

		onEndScreen = true;
	}

	private IEnumerator Restart()
	{

		// Cleared first so further touches during the slide back do not start a second Restart.
		onEndScreen = false;
		float centerTime = restartDelay * 0.3f;
		
		Entity botText;
		Entity topText;
		
		if(winningPlayer == player1 && player1.dead == false){
			botText = botWinText;
			topText = topLoseText;
		} else if (winningPlayer == player2 && player2.dead == false){
			botText = botLoseText;
			topText = topWinText;
		} else {
			botText = botDrawText;
			topText = topDrawText;
		}
		
		botText.SmoothTranslate(botTextOrigin, centerTime);
		topText.SmoothTranslate(topTextOrigin, centerTime);

		winningPlayer.Scale(Vector3.zero, centerTime, 0f, bounceStart);

		yield return new WaitForSeconds(centerTime);

		topText.gameObject.SetActive(false);
		botText.gameObject.SetActive(false);
		
		over = false;
		Init();
	}

	/// <summary>
	/// A cell is open only if no player stands on or is heading to it, it lies inside the grid, no
	/// live block sits there and a live tile exists there.
	/// </summary>
	public bool TileOpen(Vector2 position)
	{
		if(position == player1.GetGridPosition() || position == player2.GetGridPosition()) return false;
		if(position == player1.GetTargetGridPosition() || position == player2.GetTargetGridPosition()) return false;

		if(position.x < 0 || position.x >= gridDimensions.x) return false;
		if(position.y < 0 || position.y >= gridDimensions.y) return false;

		foreach(Entity block in blocks)
		{
			if(block.dead == false && position == block.GetGridPosition()) return false;
		}

		bool tileAlive = false;
		GameObject[] tiles = GetTiles();
		foreach(GameObject tile in tiles){
			if(tile.GetComponent<Entity>().GetGridPosition() == position){
				if(tile.GetComponent<Entity>().dead == false){
					tileAlive = true;
					break;
				}
			}
		}

		if(tileAlive == false ) return false;

		return true;
	}

	public GameObject[] GetTiles(){
		return GameObject.FindGameObjectsWithTag("GridTile");
	}

	public Entity GetTile(Vector2 position){
		GameObject[] tiles = GameObject.FindGameObjectsWithTag("GridTile");
		
		foreach(GameObject tile in tiles){
			Entity entity = tile.GetComponent<Entity>();
			if(entity.GetGridPosition() == position){
				return entity;
			}
		}
		
		Debug.Log("No tile found at " + position);
		return null;
	}

	public void KillTileAt(Vector2 position){
		KillTileAt(position, 0f, 0f);
	}

	public void KillTileAt(Vector2 position, float flickerRate, float flickerLength){
		Entity tile = GetTile(position);
		if(tile != null){
			KillTile(tile, flickerRate, flickerLength);
		}
	}

	public void KillTile(Entity tile){
		KillTile(tile, 0f, 0f);
	}

	public void KillTile(Entity tile, float flickerRate, float flickerLength) {
		StartCoroutine(KillTileCor(tile, flickerRate, flickerLength));
	}

	/// <summary>
	/// With a positive flickerLength the tile flickers for that long first, and the break is
	/// skipped if the round ended meanwhile.
	/// </summary>
	private IEnumerator KillTileCor(Entity tile, float flickerRate, float flickerLength) {
		if(flickerLength > 0f){
			tile.Flicker(flickerRate, flickerLength);
			yield return new WaitForSeconds(flickerLength);
		}
		if(over == false) tile.Break();
	}

	private void TouchStart(TouchInfo touchInfo) {

		// On the results screen any touch restarts; over is still true here, so the touch goes no
		// further.
		if(this.onEndScreen == true){
			StartCoroutine(Restart());
			AudioController.Instance.Play("next_game");
		}

		if(this.over == true) return;

		if(this.started == false) {
			return;
		}

		if(inputReceived == false){
			startTime = Time.time;
			inputReceived = true;
		}
		
		// The bottom half of the screen, in Unity's bottom-left screen coordinates, belongs to
		// player 1 and the top half to player 2; a touch exactly on the middle line is claimed by
		// neither.
		if(p1Finger == -1) {
			if(touchInfo.position.y < Screen.height / 2f)
			{
				p1Finger = touchInfo.fingerId;
				p1FingerStart = touchInfo.position;
			}
		}
		if(p2Finger == -1) {
			if(touchInfo.position.y > Screen.height / 2f)
			{
				p2Finger = touchInfo.fingerId;
				p2FingerStart = touchInfo.position;
			}
		}
	}

	private void TouchMove(TouchInfo touchInfo) {

		if(this.over == true) return;

		if(this.started == false) return;

		if(touchInfo.fingerId == p1Finger || touchInfo.fingerId == p2Finger)
		{
			Vector2 fingerStart = (touchInfo.fingerId == p1Finger ? p1FingerStart : p2FingerStart);
			Vector2 delta = touchInfo.position - fingerStart;
			// A swipe moves the player as soon as it passes the threshold and frees the finger, so
			// its later tap or end does nothing.
			if(delta.magnitude > tapRange * Screen.width)
			{
				if(touchInfo.fingerId == p1Finger) player1.Move(GetSwipeDirection(delta));
				if(touchInfo.fingerId == p2Finger) player2.Move(GetSwipeDirection(delta));
				p1Finger = touchInfo.fingerId == p1Finger ? -1 : p1Finger;
				p2Finger = touchInfo.fingerId == p2Finger ? -1 : p2Finger;
			}
		}

	}

	private void TouchTap(TouchInfo touchInfo) {

		if(this.over == true) return;

		if(this.started == false) return;

		// InputHandler raises TouchTap before TouchEnd, so a tap shoots and frees the finger and
		// the following TouchEnd finds no claim.
		if(touchInfo.fingerId == p1Finger || touchInfo.fingerId == p2Finger)
		{
			int playerNum = touchInfo.fingerId == p1Finger ? 1 : 2;
			Tap(playerNum, touchInfo.position);
			p1Finger = touchInfo.fingerId == p1Finger ? -1 : p1Finger;
			p2Finger = touchInfo.fingerId == p2Finger ? -1 : p2Finger;
		}
	}

	private void TouchEnd(TouchInfo touchInfo) {

		// While not started, a release dismisses the splash: one flagged by urlOpened is swallowed
		// instead, and the game starts only if some splash animator got the Exit trigger.
		if(started == false && splashExiting == false)
		{
			if(urlOpened == true) {
				urlOpened = false;
				return;
			}
			foreach(Animator animator in splashAnimators)
			{
				animator.SetTrigger("Exit");
				splashExiting = true;
			}
			if(splashExiting) StartCoroutine(StartGame(0.5f));
		}

		if(this.over == true) return;

		if(this.started == false) return;

		// A short release that was not a tap still moves the player; a zero-length drag gives
		// angle 0 and so a move right.
		if(touchInfo.fingerId == p1Finger || touchInfo.fingerId == p2Finger)
		{
			Vector2 fingerStart = (touchInfo.fingerId == p1Finger ? p1FingerStart : p2FingerStart);
			Vector2 delta = touchInfo.position - fingerStart;
			if(touchInfo.fingerId == p1Finger) player1.Move(GetSwipeDirection(delta));
			if(touchInfo.fingerId == p2Finger) player2.Move(GetSwipeDirection(delta));
			p1Finger = touchInfo.fingerId == p1Finger ? -1 : p1Finger;
			p2Finger = touchInfo.fingerId == p2Finger ? -1 : p2Finger;
		}
	}

	private Vector2 GetSwipeDirection(Vector2 delta)
	{
		// Angles in degrees: (-45, 45] is right, (45, 135] up, above 135 or at most -135 left, the
		// rest down; delta (10, 20) gives about 63 degrees, so up.
		float angle = Mathf.Atan2(delta.y, delta.x) * 180f / Mathf.PI;
		if(angle <= 45 && angle > -45)
		{
			return new Vector2(1, 0);
		}
		else if (angle <= 135 && angle > 45)
		{
			return new Vector2(0, 1);
		}
		else if (angle <= -135 || angle > 135)
		{
			return new Vector2(-1, 0);
		}
		return new Vector2(0, -1);
	}

	private void Tap(int playerNum, Vector2 position)
	{

		if(this.over == true) return;
		if(this.started == false) return;

		Player p = playerNum == 1 ? Level.Instance.player1 : Level.Instance.player2;

		if(p.transitioning == true || p.frozen == true || p.dead == true) return;

		p.Flash();

		// Recoil: the player jumps back kickback units along its down axis, then glides forward to
		// where it was over freezeTime, the same time it stays frozen after shooting.
		p.transform.position += -p.transform.up * kickback;
		p.SmoothTranslate(p.transform.position + p.transform.up * kickback, freezeTime);
		p.Shoot();
		p.Freeze(freezeTime);
	}
}
