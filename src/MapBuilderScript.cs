/*
 * Turns a level image into a playable scene: each pixel's color is found in colors, and the same
 * index picks a prefab from prefabs and a builder from functions. CreateWholeMap walks the image
 * column by column through the shared fields i, j and whichBlock, so the builders and
 * InstantiateABlock place objects at the current cell. After the scan it adds the boundary walls,
 * scatters pickups on the spots CreateBlock recorded, and merges the collected stone, crystal and
 * block meshes into one renderer. RespawnCor tears all of this down and calls CreateWholeMap
 * again, both after a death and after NextLevel has loaded the next level's data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

/**
 * MapBuilderScript - is in the game, currently transforms the source image into the desired level.
 * 
 * 
 * enemiesKilled - amount of killed enemies in this level instance.
 * 
 */
public class MapBuilderScript : MonoBehaviour {

	/// <summary>
	/// Cell centers sit on integer coordinates (i, j), so an offset of 0.5 reaches the edge halfway
	/// to the neighbouring cell.
	/// </summary>
	private const float halfBlock = 0.5f;

	/// <summary>
	/// Angles in degrees, passed to Transform.Rotate.
	/// </summary>
	private const float quaterRotation = 90.0f;
	private const float halfRotation = 180.0f;

	//the source - texture
	public Texture2D source;
	public Text HPText;
	public Text messageText;
	public Text coinsText;
	public HitScreenScript hurtImage;

	/// <summary>
	/// Used by Respawn; RespawnCor then waits respawnTime - 1 + fade.speedCoef seconds before
	/// fading.
	/// </summary>
	public float respawnTime;
	public int currentLevel = 0;

	public Level startingLevel;

	/// <summary>
	/// Overwritten by LoadLevel from the level data; NextLevel compares the player's collected
	/// coins against this number.
	/// </summary>
	public int amountOfCoins = 60;
	private int amountOfHealth = 2;

	public GameObject coin;
	public GameObject health;

	public GameObject stone;
	public GameObject crystal;
	public GameObject crystalLight;
	/// <summary>
	/// Chance per eligible cell that CreateWalls places a stone; crystals use a seventh of it.
	/// </summary>
	public float stoneChance;

	public PlayerController player;

	public MinimapScript minimap;

	public ExitMarkerScript ems;

	/// <summary>
	/// prefabs and colors are parallel: the index of a pixel color in colors selects the prefab at
	/// that index, and Array.IndexOf returns the first match.
	/// </summary>
	public GameObject[] prefabs;
	public Color[] colors;

	//array of functions to determine the type of block. For some of them nothing is actually created, some creates additional components.
	private Action[] functions;
	//indexes
	private int i;
	/// <summary>
	/// i and j are fields, not loop locals: CreateWholeMap's loop writes them, and the lambdas in
	/// functions, InstantiateABlock and FindPipeSize read them. Builders that take i and j as
	/// parameters shadow them, but InstantiateABlock still positions by the fields.
	/// </summary>
	private int j;
	//pointer to a block to be instantiated.
	private GameObject whichBlock;

	/// <summary>
	/// Group objects for moving blocks, spikes and saws. Spike and moving-block groups are not
	/// parented to this transform, so this list is how RespawnCor finds and destroys them.
	/// </summary>
	private List<GameObject> containers;
	/// <summary>
	/// Filled by CreateBlock during the scan, drained by CreatePickups, then replaced with an empty
	/// list.
	/// </summary>
	private List<GameObject> potentialCoinHolders;
	/// <summary>
	/// gameLight first, then each torch light; rebuilt from scratch in RespawnCor.
	/// </summary>
	public List<Light> lights;

	/// <summary>
	/// Recreated on each build; the AddTo*Combo methods append to them and CombineStuffs merges
	/// them.
	/// </summary>
	public List<CombineInstance> stoneCombos;
	public List<CombineInstance> crystalCombos;
	public List<CombineInstance> blockCombos;
	public List<CombineInstance> allCombos;



	public LevelLoaderScript levels;

	public Material wallMaterial;
	public Material stoneMaterial;
	public Material crystalMaterial;
	public Material blockMaterial;

	public GameObject rightWall;
	public GameObject topWall;

	public Light gameLight;
	public Light mapLight;

	public CrossHairScript cross;

	public FadeScript fade;

	public Image battery;

	/// <summary>
	/// Survive rebuilds because they are not reset in CreateWholeMap; a win clears the death count
	/// and a death clears the win streak.
	/// </summary>
	private int timesYouDied = 0;
	private int timesYouWonInARow = 0;
	public int enemiesKilled = 0;

	public GameObject keyIcon;

	/// <summary>
	/// LoadLevel runs before the build so source holds the current level's image when
	/// CreateWholeMap starts.
	/// </summary>
	private void Start () {

		// Horror mode switches off the global light, leaving torches and crystal lights as the
		// only lighting.
		if (levels.mls.horrorMode) {
			gameLight.intensity = 0f;
		}

		containers = new List<GameObject>();
		potentialCoinHolders = new List<GameObject>();
		lights = new List<Light>();
		lights.Add(gameLight);

		LoadLevel(currentLevel);



		// Entry k handles pixels whose color is colors[k]. There are 22 entries, so every color in
		// the image must match colors at an index below 22, or the lookup throws. Each lambda
		// reads i, j and whichBlock when it runs, not when it is created.
		functions = new Action[] {
			() => { CreateWalls(i, j, whichBlock, true); },			  	   //00_0
			() => { CreateBlock(i, j, whichBlock); },				       //00_1
			() => { CreateLadder(i, j, whichBlock); },				       //00_2
			() => { CreatePlayer(i, j, whichBlock); },				       //00_3
			() => { CreateSaws(i, j, whichBlock); },				       //00_4
			() => { CreateSpike(i, j, whichBlock); },				       //00_5
			() => { CreatePipe(i, j, whichBlock); },				       //00_6
			() => { CreateMovingBlock(i, j, whichBlock); },			       //00_7
			() => { CreatePlayer(i, j, whichBlock); },				       //00_8
			() => { CreateTorch(i, j, whichBlock); },  				 	   //00_9
			() => { CreatePlayer(i, j, whichBlock); },				       //00_10
			() => { CreateKey(i, j, whichBlock); },				             //00_11
			() => { CreatePlayer(i, j, whichBlock); },				       //00_12
			() => { CreateDecoration(i, j, whichBlock); },		 		   //00_13
			() => { CreateDecoration(i, j, whichBlock); },		 		   //00_14
			() => { DoNothing(); },										   //00_15
			() => { CreateDroplet(i, j, whichBlock); },		 		       //00_16
			() => { CreateShiftBlock(i, j, whichBlock, true); }, 		   //00_17
			() => { CreateShiftBlock(i, j, whichBlock, false); }, 		   //00_18
			() => { CreateCrate(i, j, whichBlock); },					   //00_19
			() => { CreateCrate(i, j, whichBlock); },					   //00_20
			() => { CreateTorch(i, j, whichBlock); },					   //00_21

		};


		// Runs as a coroutine because the build ends with fade animations that yield.
		StartCoroutine(CreateWholeMap());
	}

	/// <summary>
	/// Resets per-level state, scans every pixel, then runs FillSideWalls, CreatePickups and
	/// CombineStuffs in that order, then fades the level title in. The order matters: pickups need
	/// the holders recorded during the scan, and combining needs the full combo lists.
	/// </summary>
	IEnumerator CreateWholeMap() {		 //Can't use Awake, because of a common unity bug

		enemiesKilled = 0;

		// The minimap receives the same texture, so it shows the layout being built.
		minimap.source = source;
		minimap.GetCameraReady();

		HPText.text = "HP: 100";

		stoneCombos = new List<CombineInstance>(); 
		crystalCombos = new List<CombineInstance>();
		blockCombos = new List<CombineInstance>();
		allCombos = new List<CombineInstance>();

		// Column-major order: every cell of column i-1 is built before column i. The left-walking
		// lookups in FillMovBlockOnLeft, FillSpikeOnLeft and FillSawOnLeft depend on this, because
		// they find containers that earlier columns have already created.
		for (i = 0; i < source.width; i++) {
			for (j = 0; j < source.height; j++) {
				// A pixel color that is missing from colors gives index -1, and both array reads
				// at that index throw.
				whichBlock = prefabs[Array.IndexOf(colors, source.GetPixel(i, j))];
				functions[Array.IndexOf(colors, source.GetPixel(i, j))]();		//debug in Unity version < 5.3 will cause a stupid exception, even though 
			}															//the code is running.
		}


		// After the loop, i equals source.width and j equals source.height. InstantiateABlock
		// inside FillSideWalls starts from that point.
		FillSideWalls();
		CreatePickups();
		CombineStuffs();

		// Relies on CreatePlayer having set player during the scan.
		PostProcessingBehaviour postProc = player.gameObject.GetComponentInChildren<PostProcessingBehaviour>();
		postProc.enabled = levels.mls.vfx;

		fade.gameObject.SetActive(true);
		yield return StartCoroutine(fade.FadeOut("Level " + (currentLevel + 1), true));
		yield return StartCoroutine(fade.FadeIn("Level " + (currentLevel + 1), false));
		fade.gameObject.SetActive(false);

	}

	/// <summary>
	/// Handler for index 15: the cell stays empty, with no back wall or stones.
	/// </summary>
	void DoNothing() {	}

	/// <summary>
	/// Builds one merged mesh each for blocks, stones and crystals, each with its own material. It
	/// then folds the three into a single mesh with three submeshes on one renderer.
	/// </summary>
	void CombineStuffs() {
		GameObject combinationBlock = new GameObject();
		combinationBlock.name = "blockCombination";
		combinationBlock.AddComponent<MeshFilter>();
		combinationBlock.AddComponent<MeshRenderer>();
		combinationBlock.transform.parent = transform;
		combinationBlock.GetComponent<MeshRenderer>().material = blockMaterial;
		Mesh mesh = new Mesh();
		// The default CombineMeshes merges everything into one submesh and bakes each recorded
		// world matrix into the vertices.
		mesh.CombineMeshes(blockCombos.ToArray());
		combinationBlock.GetComponent<MeshFilter>().mesh = mesh;
		combinationBlock.layer = LayerMask.NameToLayer("Combination");
		

		GameObject combinationStone = new GameObject();
		combinationStone.name = "stoneCombination";
		combinationStone.AddComponent<MeshFilter>();
		combinationStone.AddComponent<MeshRenderer>();
		combinationStone.transform.parent = transform;
		combinationStone.GetComponent<MeshRenderer>().material = stoneMaterial;
		Mesh stoneMesh = new Mesh();
		stoneMesh.CombineMeshes(stoneCombos.ToArray());
		combinationStone.GetComponent<MeshFilter>().mesh = stoneMesh;
		combinationStone.layer = LayerMask.NameToLayer("Combination");

		GameObject combinationCrystal = new GameObject();
		combinationCrystal.name = "crystalCombination";
		combinationCrystal.AddComponent<MeshFilter>();
		combinationCrystal.AddComponent<MeshRenderer>();
		combinationCrystal.transform.parent = transform;
		combinationCrystal.GetComponent<MeshRenderer>().material = crystalMaterial;
		Mesh crystalMesh = new Mesh();
		crystalMesh.CombineMeshes(crystalCombos.ToArray());
		combinationCrystal.GetComponent<MeshFilter>().mesh = crystalMesh;
		combinationCrystal.layer = LayerMask.NameToLayer("Combination");

		GameObject combinationAll = new GameObject();
		combinationAll.name = "AllCombination";
		combinationAll.AddComponent<MeshFilter>();
		combinationAll.AddComponent<MeshRenderer>();
		combinationAll.transform.parent = transform;
		Mesh megaMesh = new Mesh();
		// Records each intermediate mesh with its world matrix, then destroys the intermediate
		// object; only AllCombination is left rendering.
		AddToAllCombo(combinationBlock);
		AddToAllCombo(combinationStone);
		AddToAllCombo(combinationCrystal);
		// Passing false keeps one submesh per entry, in the order block, stone, crystal. This
		// order must match the materials array assigned below.
		megaMesh.CombineMeshes(allCombos.ToArray(), false);

		combinationAll.GetComponent<MeshFilter>().mesh = megaMesh;
		combinationAll.layer = LayerMask.NameToLayer("Combination");

		combinationAll.GetComponent<MeshRenderer>().materials = new Material[] {
			blockMaterial, stoneMaterial, crystalMaterial
		};

	}

	/// <summary>
	/// Health pickups are placed first and coins after, so health gets the first pick of spots.
	/// Each pickup sits one unit above a randomly chosen holder block.
	/// </summary>
	void CreatePickups() {
		System.Random r = new System.Random();

		for (int i = 0; i < amountOfHealth; i++) {
			if (potentialCoinHolders.Count == 0) {
				return;
			}
			// Each chosen block is removed from the list, so no two pickups share a block. If the
			// list runs out, the method stops and fewer coins than amountOfCoins are placed.
			GameObject block = potentialCoinHolders[r.Next(potentialCoinHolders.Count)];
			GameObject healthInstance = Instantiate(health);
			healthInstance.transform.parent = this.gameObject.transform;
			// Example: a block at y = 4 gives a pickup at y = 5; a block at y = -0.5 gives 1 - 0.5
			// - 0.5 = 0. The two-argument Vector3 sets z to 0.
			healthInstance.transform.position = block.transform.position + new Vector3(0, 1, 0) +
				new Vector3(0, (block.transform.position.y == -0.5f ? -0.5f : 0)); //that's ugly, but I don't have time to refactor this code


			
			potentialCoinHolders.Remove(block);
		}


		for (int i = 0; i < amountOfCoins; i++) { 
			if (potentialCoinHolders.Count == 0) {
				return;
			}
			GameObject block = potentialCoinHolders[r.Next(potentialCoinHolders.Count)];
			GameObject coinInstance = Instantiate(coin);
			coinInstance.transform.parent = this.gameObject.transform;
			coinInstance.transform.position = block.transform.position + new Vector3(0, 1, 0) +
				new Vector3(0, (block.transform.position.y == -0.5f ? -0.5f : 0)); //that's ugly, but I don't have time to refactor this code
			
			potentialCoinHolders.Remove(block);
		}

		// The list is replaced so the next build starts with no holders.
		potentialCoinHolders = new List<GameObject>();
	}


	/// <summary>
	/// Picks a block variant from which of the four neighbours share this color. Cells on the image
	/// edge count as different on the outside, because the bounds checks fail there.
	/// </summary>
	void CreateBlock(int i, int j, GameObject whichBlock) {
		// The color comes from the first index of this prefab in prefabs.
		Color thisColor = colors[Array.IndexOf(prefabs, whichBlock)];
		bool isLeftTheSame = i > 0 && source.GetPixel(i - 1, j) == thisColor;
		bool isRightTheSame = i < source.width - 1 && source.GetPixel(i + 1, j) == thisColor;
		bool isUpTheSame = j > 0 && source.GetPixel(i, j - 1) == thisColor;
		bool isDownTheSame = j < source.height - 1 && source.GetPixel(i, j + 1) == thisColor;

		// Example: a cell whose four neighbours all match creates nothing, since other blocks
		// cover every face of it.
		if (isDownTheSame && isUpTheSame && isRightTheSame && isLeftTheSame) 
			return; // this code is for combined blocks - instead merging the meshes of thee blocks, simply don't create
					//blocks, that would be completely blocked by 4 others.
		GameObject container = InstantiateABlock(0, 0, 0, whichBlock.GetComponent<SmartBlockScript>().ChooseBlock(isLeftTheSame, isRightTheSame, isDownTheSame, isUpTheSame));
		// A block is a pickup spot only when the two pixels at j+1 and j+2 are colors[0]. The
		// check on j < height-2 comes before the GetPixel calls, so they don't read past the edge.
		if (!isDownTheSame && j < source.height - 2 && source.GetPixel(i, j + 1) == colors[0] 
          && source.GetPixel(i, j + 2) == colors[0]) {
			potentialCoinHolders.Add(container);
		}

		// The visible mesh goes into the block combo, and the container object stays for positions
		// and pickups.
		AddToBlockCombo(container);
	}

	/// <summary>
	/// A run of shift-block pixels becomes one object, placed at the run's last cell and sized by
	/// counting backwards. Vertical blocks use the color right after the horizontal one in colors.
	/// </summary>
	void CreateShiftBlock(int i, int j, GameObject whichBlock, bool isHoriznotal) {

		Color thisColor = colors[Array.IndexOf(prefabs, whichBlock) + (isHoriznotal ? 0 : 1)];
		bool isRightTheSame = i < source.width - 1 && source.GetPixel(i + 1, j) == thisColor;
		bool isDownTheSame = j < source.height - 1 && source.GetPixel(i, j + 1) == thisColor;
		// Only the cell with no matching neighbour at i+1 or j+1 builds; every other cell of the
		// run returns.
		if (isRightTheSame || isDownTheSame) {
			return;
		}

		int width = 1, height = 1;
		int counter = 1;

		// Example: a run at i = 3, 4, 5 on one row. Cells 3 and 4 return; at i = 5 the loop counts
		// 4 and 3 and stops at 2, giving width 3. Height is counted the same way along j-1 from
		// that same cell.
		while (i - counter >= 0 && source.GetPixel(i - counter, j) == thisColor) {
			counter++; width++;
		}
		counter = 1;
		while (j - counter >= 0 && source.GetPixel(i, j - counter) == thisColor) {
			counter++; height++;
		}

		ShiftBlockScript s = InstantiateABlock(0, 0, 0, whichBlock).GetComponent<ShiftBlockScript>();
		s.width = width;
		s.height = height;
		s.isHoriznotal = isHoriznotal;
		s.sound.volume = levels.mls.volume;

	}

	void CreateDecoration(int i, int j, GameObject whichBlock) {
		// A decoration is kept only if a colors[1] pixel sits next to it on the j axis.
		CreateWalls(i, j, prefabs[0], false);
		Color black = colors[1];

		bool isUpBlack = j > 0 && source.GetPixel(i, j - 1) == black;
		bool isDownBlack = j < source.height - 1 && source.GetPixel(i, j + 1) == black;

		//corners
		if (!isDownBlack && !isUpBlack) {
			return;
		}

		// Placed half a block toward the black neighbour: -0.5 when it is at j-1 (also when both
		// sides are black), otherwise +0.5, flipped 180 degrees about x.
		GameObject g = InstantiateABlock(0, (isUpBlack ? -halfBlock : halfBlock), 0, whichBlock);
		if (isDownBlack && !isUpBlack) {
			g.transform.Rotate(new Vector3(halfRotation, 0, 0));
		}

	}

	void CreateKey(int i, int j, GameObject whichBlock) {
		CreateWalls(i, j, prefabs[0], false);
		// The key floats a quarter block above the cell center.
		InstantiateABlock(0, .25f, 0, whichBlock);
	}

	void CreateCrate(int i, int j, GameObject whichBlock) {
		CreateWalls(i, j, prefabs[0], false);
		GameObject crate = InstantiateABlock(0, 0, 0, whichBlock);
		// The crate's sounds take the global volume setting.
		crate.GetComponent<CrateScript>().main.volume =  levels.mls.volume;
		crate.GetComponent<CrateScript>().supSource.volume = levels.mls.volume;
	}

	void CreateDroplet(int i, int j, GameObject whichBlock) {
		// The droplet is the only handler besides index 0 that lets CreateWalls add stones and
		// crystals.
		CreateWalls(i, j, prefabs[0], true);
		InstantiateABlock(0, 0, 0, whichBlock).GetComponent<DropletScript>().droplet.volume = levels.mls.volume;
	}

	/// <summary>
	/// Each moving block gets a back wall behind it. A horizontal run of moving-block pixels shares
	/// one MovingBlockScript container, created at the run's leftmost cell.
	/// </summary>
	void CreateMovingBlock(int i, int j, GameObject whichBlock) {

		GameObject cloneBack = InstantiateABlock(0, 0, -halfBlock, prefabs[0]);
		cloneBack.transform.Rotate(new Vector3(0f, halfRotation, 0f));
		//the container SHOULD be behind the block, otherwise the player will not be able to react when the ceiling moves up

		GameObject clone = InstantiateABlock(0, 0, 0, whichBlock);


		// The run's leftmost cell (image edge, or a different color to the left) creates the
		// container, named after its cell. Later cells find it by that name.
		if (i == 0 || source.GetPixel(i - 1, j) != colors[Array.IndexOf(prefabs, whichBlock)]) {
			GameObject cloneContainer = new GameObject();
	      	cloneContainer.name = "MovBlockContainer" + i + "_" + j;
			cloneContainer.AddComponent<MovingBlockScript>();
			cloneContainer.GetComponent<MovingBlockScript>().vol = levels.mls.volume;
			// The second argument is true when no matching pixel follows at i+1, marking the run's
			// last block.
			cloneContainer.GetComponent<MovingBlockScript>().FillMovableBlock(clone, i == source.width - 1 || source.GetPixel(i + 1, j) != colors[Array.IndexOf(prefabs, whichBlock)]);
			containers.Add(cloneContainer);
	    } else {
			// A cell inside a run walks left to the run's start to find the container.
			FillMovBlockOnLeft(clone, i - 1, j, i == source.width - 1 || source.GetPixel(i + 1, j) != colors[Array.IndexOf(prefabs, whichBlock)]);
		}


		//the code below is a fix for a bug - if you keep on pushing until you touch the border of the video,
		//then the block flies away "forever".
		GameObject cloneBottom = InstantiateABlock(0, 0, -halfBlock - 0.05f, prefabs[0]);
		cloneBottom.tag = "floor";
	}

	/// <summary>
	/// Recursion walks one column left per call until the left neighbour differs, so the depth
	/// equals the run length. The color is taken from the whichBlock field, which still holds the
	/// current pixel's prefab.
	/// </summary>
	void FillMovBlockOnLeft(GameObject block, int i, int j, bool isLast) {
		if (i == 0 || source.GetPixel(i - 1, j) != colors[Array.IndexOf(prefabs, whichBlock)]) {
			GameObject cloneContainer = GameObject.Find("MovBlockContainer" + i + "_" + j);
			cloneContainer.GetComponent<MovingBlockScript>().FillMovableBlock(block, isLast);
		} else {
			FillMovBlockOnLeft(block, i - 1, j, isLast);
		}
	}

	void CreateLadder(int i, int j, GameObject whichBlock) {
		//Ground that's behind ladder HAS to be created BEFORE
		CreateWalls(i, j, prefabs[0], false);
		// A ladder is built only on the right cell of a matching pair, half a block to the left.
		// Example: ladder pixels at i = 4, 5, 6 give ladders at x = 4.5 and 5.5.
		if (i == 0 || source.GetPixel(i - 1, j) != colors[Array.IndexOf(prefabs, whichBlock)])
			return;

		GameObject clone = InstantiateABlock(-halfBlock, 0, 0, whichBlock);
		clone.GetComponent<LadderScript>().map = this;

	}

	/// <summary>
	/// Torches hang half a block down and face one of two ways.
	/// </summary>
	void CreateTorch(int i, int j, GameObject whichBlock) {
		CreateWalls(i, j, prefabs[0], false);

		GameObject clone = InstantiateABlock(0, -halfBlock, 0, whichBlock);

		// Range(0, 2) with integers returns 0 or 1, so half the torches are turned 180 degrees.
		if (UnityEngine.Random.Range(0, 2) == 0) {
			clone.transform.Rotate(0, halfRotation, 0);
		}

		// An instance whose name contains "Sign" gets no light or sound setup and is not added to
		// lights.
		if (clone.name.Contains("Sign"))
			return;

		lights.Add(clone.GetComponentInChildren<Light>());
		clone.GetComponent<AudioSource>().volume = levels.mls.volume;
	}

	void CreatePipe(int i, int j, GameObject whichBlock) {
		CreateWalls(i, j, prefabs[0], false);
		// Only the first pixel of a vertical run, the one with no match at j-1, builds the pipe;
		// the others return.
		if (j > 0 && source.GetPixel(i, j - 1) == colors[Array.IndexOf(prefabs, whichBlock)])
			return;

		GameObject clone = InstantiateABlock(0, -halfBlock, 0, whichBlock);
		clone.GetComponent<PipeMovementScript>().sound.volume = levels.mls.volume;
		clone.GetComponent<PipeMovementScript>().size = FindPipeSize();
		clone.GetComponent<PipeMovementScript>().sound.volume = levels.mls.volume;
	}

	/// <summary>
	/// Counts matching pixels from row j toward j+1, using the fields i, j and whichBlock. Example:
	/// pipe pixels at j = 2, 3, 4 give counter 3.
	/// </summary>
	int FindPipeSize() {
		int counter = 1;
		// The loop stops at the last row, so a run that reaches the edge is counted whole.
		while (j + counter < source.height && source.GetPixel(i, j + counter) == colors[Array.IndexOf(prefabs, whichBlock)]) {
			counter++;
		}
		return counter;
	}

	void CreateSpike(int i, int j, GameObject whichBlock) {

		/*For multispike uniqueness, check if the left block is of the same type as the current one. Same with up. 
		 * If its got a neighbour to the left, add this instance to the neighbour. If not, create
		 *  a container for conjoined spikes for the current instance.
		*/

		CreateWalls(i, j, prefabs[0], false);

		// Spikes come in two-cell units. A vertical pair is anchored to a colors[1] side, and a
		// horizontal run is built from its leftmost cell.
		Color thisColor = colors[Array.IndexOf(prefabs, whichBlock)];
		bool isLeftTheSame = i > 0 && source.GetPixel(i - 1, j) == thisColor;
		bool isRightTheSame = i < source.width - 1 && source.GetPixel(i + 1, j) == thisColor;
		bool isUpTheSame = j > 0 && source.GetPixel(i, j - 1) == thisColor;
		bool isDownTheSame = j < source.height - 1 && source.GetPixel(i, j + 1) == thisColor;

		// && binds tighter than ||. The cell returns if a match is at j-1, or if a match is to the
		// left with none at j+1.
		if (isUpTheSame || isLeftTheSame && !isDownTheSame) { 
			return;
		}

		bool isIndependent = false;
		GameObject spikeClone;
		if (isDownTheSame) {
			// With colors[1] at j-1, the spike sits half a block toward it. Otherwise it sits at j
			// + 1.5, flipped to hang from the far side.
			if (j > 0 && source.GetPixel(i, j - 1) == colors[1]) {
				spikeClone = InstantiateABlock(0, -halfBlock, 0, whichBlock);
			} else {
				spikeClone = InstantiateABlock(0, 2 - halfBlock, 0, whichBlock);
				spikeClone.transform.Rotate(new Vector3(halfRotation, 0, 0));
			}
			// A vertical pair moves alone unless the column to its right or left also holds a full
			// matching pair at j and j+1.
			isIndependent = (i == source.width - 1 || source.GetPixel(i + 1, j) != colors[Array.IndexOf(prefabs, whichBlock)] ||
				j == source.height - 1 || source.GetPixel(i + 1, j + 1) != colors[Array.IndexOf(prefabs, whichBlock)]) && 
				  (i == 0 || source.GetPixel(i - 1, j) != colors[Array.IndexOf(prefabs, whichBlock)] ||
				  j == source.height - 1 || source.GetPixel(i - 1, j + 1) != colors[Array.IndexOf(prefabs, whichBlock)]);
		} else {
			// A horizontal spike faces away from colors[1] on the left, or is placed 1.5 to the
			// right and turned the other way. Horizontal spikes always move alone.
			if (i > 0 && source.GetPixel(i - 1, j) == colors[1]) {
				spikeClone = InstantiateABlock(-halfBlock, 0, 0, whichBlock);
				spikeClone.transform.Rotate(new Vector3(0, quaterRotation, 0));
			} else {
				spikeClone = InstantiateABlock(2 - halfBlock, 0, 0, whichBlock);
				spikeClone.transform.Rotate(new Vector3(0, -quaterRotation, 0));
			}
			isIndependent = true;
		}
		spikeClone.GetComponent<SpikeMovementScript>().sound.volume = levels.mls.volume;

		if (!isIndependent) {
			// The leftmost grouped pair, with no full matching pair to its left, creates the
			// container. The others pass isLast as true when no full pair follows on the right.
			if (i == 0  || source.GetPixel(i - 1, j) != colors[Array.IndexOf(prefabs, whichBlock)] || j == source.height - 1
				|| source.GetPixel(i - 1, j + 1) != colors[Array.IndexOf(prefabs, whichBlock)]) {
				GameObject cloneContainer = new GameObject();
				cloneContainer.name = "SpikeContainer" + i + "_" + j;
				cloneContainer.AddComponent<CollectiveMovementScript>();
				cloneContainer.GetComponent<CollectiveMovementScript>().FillMovableObject(spikeClone.GetComponent<MovementScript>(), false);
				containers.Add(cloneContainer);
			} else {
				FillSpikeOnLeft(spikeClone, i - 1, j, (i == source.width - 1 || source.GetPixel(i + 1, j) != colors[Array.IndexOf(prefabs, whichBlock)])
					|| (j == source.height - 1 || source.GetPixel(i + 1, j + 1) != colors[Array.IndexOf(prefabs, whichBlock)]));
		   }
		} else {
			spikeClone.GetComponent<MovementScript>().independent = true;
		}

	}

	/// <summary>
	/// Walks left one column per call until the column to the left lacks a full matching pair, then
	/// adds the spike to that cell's container.
	/// </summary>
	void FillSpikeOnLeft(GameObject block, int i, int j, bool isLast) {
		if ((i == 0 || source.GetPixel(i - 1, j) != colors[Array.IndexOf(prefabs, whichBlock)])
		   || (j == source.height - 1 || source.GetPixel(i - 1, j + 1) != colors[Array.IndexOf(prefabs, whichBlock)])) {
			GameObject cloneContainer = GameObject.Find("SpikeContainer" + i + "_" + j);
			cloneContainer.GetComponent<CollectiveMovementScript>().FillMovableObject(block.GetComponent<MovementScript>(), isLast); 
		} else {
			FillSpikeOnLeft(block, i - 1, j, isLast);
		}
	}

	void CreateSaws(int i, int j, GameObject whichBlock) {

		CreateWalls(i, j, prefabs[0], false);
		GameObject saw = InstantiateABlock(0, -halfBlock, 0, whichBlock);
		saw.GetComponent<SawMovementScript>().sound.volume = levels.mls.volume;

		// A saw moves alone only when neither horizontal neighbour matches; otherwise it joins its
		// row run's container.
		bool isIndependent = (i == source.width - 1 || source.GetPixel(i + 1, j) != colors[Array.IndexOf(prefabs, whichBlock)]) &&
			(i == 0 || source.GetPixel(i - 1, j) != colors[Array.IndexOf(prefabs, whichBlock)]);

		if (!isIndependent) {
			if (i == 0 || source.GetPixel(i - 1, j) != colors[Array.IndexOf(prefabs, whichBlock)]) {
				GameObject cloneContainer = new GameObject();
				// Unlike the spike and moving-block containers, saw containers are children of
				// this map as well as entries in containers.
				cloneContainer.transform.parent = transform;
				cloneContainer.name = "SawContainer" + i + "_" + j;
				cloneContainer.AddComponent<CollectiveMovementScript>();
				cloneContainer.GetComponent<CollectiveMovementScript>().FillMovableObject(saw.GetComponent<MovementScript>(), false);
				containers.Add(cloneContainer);
			} else {
				FillSawOnLeft(saw, i - 1, j, i == source.width - 1 || source.GetPixel(i + 1, j) != colors[Array.IndexOf(prefabs, whichBlock)]);
			}
		} else {
			saw.GetComponent<MovementScript>().independent = true;
		}


	}

	void FillSawOnLeft(GameObject block, int i, int j, bool isLast) {
		if (i == 0 || source.GetPixel(i - 1, j) != colors[Array.IndexOf(prefabs, whichBlock)]) {
			GameObject cloneContainer = GameObject.Find("SawContainer" + i + "_" + j);
			cloneContainer.GetComponent<CollectiveMovementScript>().FillMovableObject(block.GetComponent<MovementScript>(), isLast);
		} else {
			FillSawOnLeft(block, i - 1, j, isLast);
		}
	}

	/// <summary>
	/// A two-pixel vertical pair spawns one object. Its type is found by checking components in
	/// order: player, exit, then enemy.
	/// </summary>
	void CreatePlayer(int i, int j, GameObject whichBlock) {
		CreateWalls(i, j, prefabs[0], false);
		// Only the upper pixel of a vertical pair spawns the object, one block lower, so a player,
		// exit or enemy is two cells tall. The check on j == 0 keeps the read at j-1 inside the
		// image.
		if (j == 0 || source.GetPixel(i, j - 1) != colors[Array.IndexOf(prefabs, whichBlock)])
			return;

		GameObject clone = InstantiateABlock(0, -1, 0, whichBlock);


		PlayerController p = clone.GetComponent<PlayerController>();
		if (p != null) {
			// The new player is wired to the exit marker's camera, this map, the battery UI and
			// the volume setting.
			player = p;
			ems.playerCam = p.cam;
			p.map = this;
			p.flash.battery = battery;
			p.flash.on.volume =  levels.mls.volume;
			p.flash.off.volume = levels.mls.volume;
			return;
		}

		ExitScript e = clone.GetComponent<ExitScript>();
		if (e != null) {
			e.map = this;
			ems.exit = e;
			return;
		}

		EnemyScript es = clone.GetComponent<EnemyScript>();
		if (es != null) {
			if (es.shot != null) {
				es.shot.volume =  levels.mls.volume;
			}
			return;
		}

	}

	/// <summary>
	/// whichBlock is not used. Walls themselves are not built here; with createStones, the method
	/// adds at most one random crystal or stone, in front of or behind the cell.
	/// </summary>
	void CreateWalls(int i, int j, GameObject whichBlock, bool createStones) { //creepy walls (here - to be precise)
	  if (createStones) {
		  // The draws are independent. Example: with stoneChance 0.7, the first crystal branch has
		  // chance 0.1, the second 0.9 × 0.1 = 0.09, and the stone branch covers the remaining
		  // 0.81.
		  if (UnityEngine.Random.Range(0f, 1f) < stoneChance / 7f) {
			  GameObject crystalContainer = InstantiateABlock(0, 0, 0.75f, crystal);
			  GameObject crystalLightContainer = InstantiateABlock(0, 0, 0, crystalLight);
			  // The crystal is pushed a further 0.2 to 0.4 along its own z before a random tumble.
			  // Its light stays a separate object and is not combined.
			  crystalContainer.transform.Translate(new Vector3(0, 0, -UnityEngine.Random.Range(-0.4f, -0.2f)));
			  crystalContainer.transform.Rotate(new Vector3(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360)));
			  AddToCrystalCombo(crystalContainer);
		  } else if (UnityEngine.Random.Range(0f, 1f) < stoneChance / 7f) {
			  GameObject crystalLightContainer = InstantiateABlock(0, 0, 0, crystalLight);
			  crystalLightContainer.transform.Rotate(new Vector3(0, halfRotation, 0));
			  GameObject crystalContainer = InstantiateABlock(0, 0, -0.75f, crystal);
			  crystalContainer.transform.Translate(new Vector3(0, 0, UnityEngine.Random.Range(-0.4f, -0.2f)));
			  crystalContainer.transform.Rotate(new Vector3(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360)));
			  AddToCrystalCombo(crystalContainer);
		  } else {
			  // The stone draw behind the cell returns on success; the draw in front is tried only
			  // if the first one fails.
			  if (UnityEngine.Random.Range(0f, 1f) < stoneChance) {
				  GameObject stonesContainer = InstantiateABlock(0, 0, 1, stone);
				  stonesContainer.transform.Translate(new Vector3(0, 0, -UnityEngine.Random.Range(0, 0.2f)));
				  stonesContainer.transform.Rotate(new Vector3(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360)));
				  AddToStoneCombo(stonesContainer);
				  return;
			  }
			  if (UnityEngine.Random.Range(0f, 1f) < stoneChance) {
				  GameObject stonesContainer = InstantiateABlock(0, 0, -1, stone);
				  stonesContainer.transform.Translate(new Vector3(0, 0, UnityEngine.Random.Range(0, 0.2f)));
				  stonesContainer.transform.Rotate(new Vector3(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360)));
				  AddToStoneCombo(stonesContainer);
			  }
		  }

	  }
	   
	}




	/// <summary>
	/// Positions use the fields i and j plus the offsets, not the caller's parameters. The clone
	/// becomes a child of this map, so RespawnCor destroys it.
	/// </summary>
	GameObject InstantiateABlock(float iOffset, float jOffset, float zOffset, GameObject prefab) {
		GameObject clone = Instantiate(prefab);
		clone.transform.parent = this.gameObject.transform;
		clone.transform.position = new Vector3(i + iOffset,j + jOffset, zOffset);
		return clone;

	}

	void FillSideWalls() { //ugly walls (not here)
		//DOWN

		GameObject lWall = InstantiateABlock(0, 0, halfBlock, prefabs[0]);
		// Both pieces start at the loop's end point (source.width, source.height) before being
		// translated, scaled and tiled.
		GameObject rWall = InstantiateABlock(0, 0, -halfBlock, prefabs[0]);

		rWall.transform.Rotate(new Vector3(0, halfRotation, 0));

		// The extent of the side walls is worked out from integer halves. Odd widths and heights add
		// another half block.
		lWall.transform.Translate(new Vector3(source.width / 2 + 0.5f + (source.width % 2 == 1 ? 0.5f : 0),
			-source.height / 2 - 0.5f - (source.height % 2 == 1 ? 0.5f : 0)));
		// Example: width 7 gives 7 / 2 = 3, plus 0.5 and 0.5, so 4; width 6 gives 3.5.
		rWall.transform.Translate(new Vector3(0 - source.width / 2 - 0.5f - (source.width % 2 == 1 ? 0.5f : 0),
			-source.height / 2 - 0.5f - (source.height % 2 == 1 ? 0.5f : 0)));

		lWall.transform.localScale = new Vector3(source.width * 100, source.height * 100, 1);
		rWall.transform.localScale = new Vector3(source.width * 100, source.height * 100, 1);

		// Reading .material gives the renderer its own material instance, so the tiling set here
		// affects only this wall. The texture repeats once per cell.
		lWall.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(source.width, source.height);
		rWall.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(source.width, source.height);

		//UP
		GameObject lWall1 = InstantiateABlock(0, source.height - halfBlock, 0, prefabs[0]);
		GameObject rWall1 = InstantiateABlock(0, -halfBlock, 0, prefabs[0]);
		// The tag marks the bottom wall as floor, like the slabs behind blocks.
		rWall1.tag = "floor";

		lWall1.transform.Translate(new Vector3(source.width / 2 + 0.5f + (source.width % 2 == 1 ? 0.5f : 0),
		   -source.height));
		rWall1.transform.Translate(new Vector3(source.width / 2 + 0.5f + (source.width % 2 == 1 ? 0.5f : 0),
		   -source.height));

		lWall1.transform.localScale = new Vector3(source.width * 100, 100, 1);
		rWall1.transform.localScale = new Vector3(source.width * 100, 100, 1);
		lWall1.transform.Rotate(new Vector3(quaterRotation, 0, 0));
		rWall1.transform.Rotate(new Vector3(-quaterRotation, 0, 0));

		lWall1.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(source.width, 1);
		rWall1.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(source.width, 1);

		//RIGHT 
		GameObject lWall2 = InstantiateABlock(source.width - halfBlock, 0, 0, prefabs[0]);
		GameObject rWall2 = InstantiateABlock(-halfBlock, 0, 0, prefabs[0]);

		lWall2.transform.Translate(new Vector3(source.width, -source.height / 2 - 0.5f - (source.height % 2 == 1 ? 0.5f : 0)));
		rWall2.transform.Translate(new Vector3(source.width, -source.height / 2 - 0.5f - (source.height % 2 == 1 ? 0.5f : 0)));

		lWall2.transform.localScale = new Vector3(100, source.height * 100, 1);
		rWall2.transform.localScale = new Vector3(100, source.height * 100, 1);
		lWall2.transform.Rotate(new Vector3(0, quaterRotation, 0));
		rWall2.transform.Rotate(new Vector3(0, -quaterRotation, 0));

		lWall2.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, source.height);
		rWall2.GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(1, source.height);

		// rightWall and topWall are moved to the outer edges of the last column and the last row.
		rightWall.transform.position = new Vector3(source.width - halfBlock, 0);
		topWall.transform.position = new Vector3(0, source.height - halfBlock);

	}

	/// <summary>
	/// Records the mesh and its world matrix, then destroys the object; only the combined mesh
	/// renders it.
	/// </summary>
	void AddToStoneCombo(GameObject block) {
		CombineInstance temp = new CombineInstance();
		MeshFilter filter = block.GetComponent<MeshFilter>();
		temp.mesh = filter.mesh;
		temp.transform = filter.transform.localToWorldMatrix;
		stoneCombos.Add(temp);
		Destroy(block);
	}

	void AddToCrystalCombo(GameObject block) {
		CombineInstance temp = new CombineInstance();
		MeshFilter filter = block.GetComponent<MeshFilter>();
		temp.mesh = filter.mesh;
		temp.transform = filter.transform.localToWorldMatrix;
		crystalCombos.Add(temp);
		Destroy(block);
	}

	/// <summary>
	/// Only the children are destroyed. The block's own object stays, because potentialCoinHolders
	/// and pickup placement use its position.
	/// </summary>
	void AddToBlockCombo(GameObject block) {
		CombineInstance temp = new CombineInstance();
		MeshFilter filter = block.GetComponentInChildren<MeshFilter>();
		temp.mesh = filter.mesh;
		temp.transform = filter.transform.localToWorldMatrix;
		blockCombos.Add(temp);
		foreach (Transform child in block.transform) {
			Destroy(child.gameObject);
		}

		// A floor-tagged slab half a block behind every visible block.
		GameObject cloneBottom = InstantiateABlock(0, 0, -halfBlock, prefabs[0]);
		cloneBottom.tag = "floor";
	}

	void AddToAllCombo(GameObject block) {
		CombineInstance temp = new CombineInstance();
		MeshFilter filter = block.GetComponent<MeshFilter>();
		temp.mesh = filter.mesh;
		temp.transform = filter.transform.localToWorldMatrix;
		allCombos.Add(temp);
		Destroy(block);
	}

	/// <summary>
	/// A death rebuilds the same level after respawnTime.
	/// </summary>
	public void Respawn() {
		StartCoroutine(RespawnCor(respawnTime, false, false));
	}

	public void NextLevel() {
		// The second argument reports whether every coin of this level was collected.
		levels.mls.FinishedLevel(currentLevel, player.GetCoins() == amountOfCoins);

		// On the last level, no new level data is loaded, and RespawnCor leaves for the
		// LevelLoader scene.
		bool goBack = currentLevel == levels.levels.Length - 1;
		if (!goBack) {
			// Loading before the rebuild means CreateWholeMap reads the next level's image and
			// pickup counts.
			LoadLevel(currentLevel + 1);
		}
		
		
		minimap.win.Play();
		StartCoroutine(RespawnCor(0, true, goBack));
	}

	/// <summary>
	/// Copies the level's image and pickup counts into the fields the build reads.
	/// </summary>
	void LoadLevel(int which) {
		source = levels.levels[which].source;
		currentLevel = which;
		amountOfCoins = levels.levels[which].coinsToGenereate;
		amountOfHealth = levels.levels[which].hpToGenerate;
	}

	/// <summary>
	/// Shows the result screen and updates achievement counters. It then destroys everything the
	/// build created and rebuilds from source.
	/// </summary>
	public IEnumerator RespawnCor(float respawnTimeN, bool isNextevel, bool goBack) {

		coinsText.text = "Coins: 0";
		// NextLevel passes 0, so the wait is fade.speedCoef - 1 seconds.
		yield return new WaitForSeconds(respawnTimeN - 1 + fade.speedCoef);

		fade.gameObject.SetActive(true);


		if (isNextevel) {
			yield return StartCoroutine(fade.FadeOut("Level Finished", false));
			yield return StartCoroutine(fade.FadeIn("Level Finished",  true));

			timesYouWonInARow++;
			timesYouDied = 0;
			// == fires once, when the streak reaches exactly five.
			if (timesYouWonInARow == 5) {
				levels.gameObject.GetComponent<AchievementScript>().AchievementGet(AchievementType.NoDeath5Lvl);
			}

			// When a level is won, NextLevel has already advanced currentLevel, so 25 here means
			// the level just finished had index 24 ("Level 25" on screen).
			if (currentLevel == 25 && enemiesKilled == 0) {
				levels.gameObject.GetComponent<AchievementScript>().AchievementGet(AchievementType.WinLvl25NoKilling);
			}

		} else {
			minimap.lose.Play();
			yield return StartCoroutine(fade.FadeOut("You Died", false));
			yield return StartCoroutine(fade.FadeIn("You Died", true));

			timesYouWonInARow = 0;

			timesYouDied++;
			if (timesYouDied == 25) {
				levels.gameObject.GetComponent<AchievementScript>().AchievementGet(AchievementType.Die25TimesIn1Level);
			}
		}

		// Winning the last level shows the final message, unlocks the cursor, restores time scale
		// and loads the LevelLoader scene.
		if (goBack) {
			Debug.Log("YAY you finished the game!");        
            yield return StartCoroutine(fade.FadeOut("You beat the game!", true));
			yield return StartCoroutine(fade.FadeIn("You beat the game!", true));
			Cursor.lockState = CursorLockMode.None;
			Time.timeScale = 1f;

			SceneManager.LoadScene("LevelLoader");
		}
		// The player was instantiated as a child of this map, so destroying the children removes
		// it too, and the rebuild creates a new one.
		lights = new List<Light>();
		lights.Add(gameLight);
		hurtImage.Restore();
		player.Die("respawn");
		messageText.gameObject.SetActive(false);
		foreach (Transform child in transform) {
			Destroy(child.gameObject);
		}
		foreach (GameObject container in containers) {
			Destroy(container);
		}
		containers.Clear();
		// Destroy takes effect at the end of the frame, so waiting keeps the old objects from
		// overlapping the new build.
		yield return new WaitForEndOfFrame();
		yield return StartCoroutine(CreateWholeMap());
	}

	/// <summary>
	/// Keeps the text visible until messageTime seconds of scaled time have passed, then hides it.
	/// </summary>
	public IEnumerator ShowMessage(string mess, float messageTime) {
		Debug.Log("Showing message " + mess);
		messageText.text = mess;
		float time = 0;
		while (time < messageTime) {
			messageText.gameObject.SetActive(true);
			time += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		messageText.gameObject.SetActive(false);
	}

	/// <summary>
	/// The key icon and the exit marker are shown or hidden together.
	/// </summary>
	public void gotKey(bool gotIt) {
		keyIcon.SetActive(gotIt);
		ems.gameObject.SetActive(gotIt);
	}

}
