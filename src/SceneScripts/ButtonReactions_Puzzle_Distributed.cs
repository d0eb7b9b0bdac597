/*
 * Turns one scene object into a drag-and-drop puzzle. It reads a per-device coordinate file for
 * the object, creates one textured object per sheet, builds placeholder copies drawn at alpha
 * 0.45, and registers each sheet as a draggable button. MakeDistributedPuzzle is the entry point:
 * it calls ReadPuzzleInfo to fill KnifeInformation, then MakeNewPuzzle, which creates the sheets
 * and passes them to CreatePuzzleSheets. These methods share state through fields rather than
 * return values (KnifeInformation, ObjToShow, PuzzlesList, dummyObj, PuzzlePlaces), so they only
 * work in that order within one call. Results are left in ResultingObjSet and OriginalPositions;
 * GetPosAndScale reads the same file header without building anything.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using EngineObjects;

namespace SceneScripts {	
	public class ButtonReactions_Puzzle_Distributed {
		/// <summary>
		/// Set from DeviceObj.DeviceScreen and used as the subfolder name under PuzzleKnivesCoords,
		/// so each screen type reads its own coordinate file.
		/// </summary>
		private string CurrentDeviceType;
		/// <summary>
		/// Uniform x/y scale applied to the main object while sheets and textures are made; parsed
		/// from field 1 of the header line.
		/// </summary>
		private float ObjScaleForCropping;
		/// <summary>
		/// Uniform x/y scale applied to the main object after the puzzle is built; parsed from
		/// field 2 of the header line. GetPosAndScale also returns it as the z of its result.
		/// </summary>
		private float ObjScaleAfterPositioning;
		
		/// <summary>
		/// Lines of KnivesData/KnivesInfo, loaded lazily on first lookup and kept for later
		/// lookups.
		/// </summary>
		private string[] Infos;
		private GameObject[] PuzzlesList;
		public GameObject dummyObj;
		private GameObject  ObjToShow;
		
		// Information about the current knife
		private KnifeInfo KnifeInformation;
		/// <summary>
		/// Maps object names to positions: the parent's world position after scaling, and each
		/// sheet's scattered position from its pos field. Dictionary.Add throws on a repeated name.
		/// </summary>
		private Dictionary<string, Vector3> OriginalPositions;
		/// <summary>
		/// World z of the object when the puzzle was started; the parent is put back at this depth
		/// and the sheets' start positions sit 5 units in front of it.
		/// </summary>
		private float OrigZ;
		public GameObject PuzzlePlaces;
		/// <summary>
		/// The parent object comes first, followed by one entry per sheet in dictionary enumeration
		/// order.
		/// </summary>
		public List<GeneralGameObject> ResultingObjSet; // имеется в виду, ГГО нового пазла
		
		private class PuzzleInfoSet {
			public string name;
			public string InfoString;
			public string RectString;
			public string PosString;
			public string LocalPosString;
		}
		private class SheetInfo {
			public Rect SheetCollider;
			public Vector3 pos;
			public GameObject gObj;
			public Vector3 LocalPos;
		}
		private class KnifeInfo {
			public string ObjName;
			public Vector3 pos;
			public Vector3 scale;
			public float rotation;
			public string KnifeName;
			public string[] SheetNames;
			public GameObject Knife;
			public GameObject ParentObj;
			
			/// <summary>
			/// Keyed by sheet name; filled by ReadPuzzleInfo, and gObj is set once the sheet object
			/// exists.
			/// </summary>
			public Dictionary<string, SheetInfo> KnivesCropping;
		}
		
		private void ReadKnivesInfo() {
			string FilePath ="KnivesData/KnivesInfo";
			string Line = EngineUtils.LoadText(FilePath, EngineUtils.LoadingMethod.FromResources);
			Infos = Line.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		}
		
		/// <summary>
		/// Splits a KnivesInfo line on ';'. Field 0 is the name, field 1 is skipped, field 2 is
		/// rotation in degrees, and fields 3 and 4 are comma-separated x,y,z triples for position
		/// and scale. For example, "Box;x;90;1,2,3;1,1,1" gives rotation 90 and pos (1,2,3).
		/// Numbers use invariant culture, so the decimal point is always '.'.
		/// </summary>
		private KnifeInfo CollectInfo(string info) {
			KnifeInfo Result = new KnifeInfo();
			// Read name
			string[] data = info.Trim("\r".ToCharArray()).Split(";".ToCharArray());
			Result.ObjName = data[0];
			Result.ParentObj = ObjToShow;
			// Read rotation
			Result.rotation = float.Parse(data[2], CultureInfo.InvariantCulture);
			// Read pos
			string[] pos = data[3].Split(",".ToCharArray());
			Result.pos = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
			// Read scale
			pos = data[4].Split(",".ToCharArray());
			Result.scale = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
			
			return Result;
		}
		
		/// <summary>
		/// Uses a prefix match, so the first line whose text starts with ObjName wins, even if it
		/// is a longer name. If nothing matches, KnifeInformation keeps its previous value.
		/// </summary>
		private void SetCurrentKnife(string ObjName) {
			if (Infos == null) {
				ReadKnivesInfo();
			}
			for (int i = 0; i < Infos.Length; i++) {
				if (Infos[i].StartsWith(ObjName)) {
					KnifeInformation = CollectInfo(Infos[i]);
					break;
				}
			}
		}
		
		/// <summary>
		/// Reads the header line of the coordinate file: field 0 is ignored, fields 1 and 2 are the
		/// two scales, and field 3 is "x,y,z". Empty fields are removed before indexing, so an
		/// empty field shifts later values into earlier slots.
		/// </summary>
		private void PrepareMainObj(string Params) {
			string[] data = Params.Split(";".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			// First goes pos info
			int currIndex = 1;
			this.ObjScaleForCropping = float.Parse(data[currIndex], CultureInfo.InvariantCulture);
			currIndex++;
			this.ObjScaleAfterPositioning = float.Parse(data[currIndex], CultureInfo.InvariantCulture);
			currIndex++;
			data = data[currIndex].Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			// Normalize scale
			ObjToShow.transform.localScale = new Vector3(ObjScaleForCropping, ObjScaleForCropping, 1);
			ObjToShow.transform.position = new Vector3(float.Parse(data[0], CultureInfo.InvariantCulture), float.Parse(data[1], CultureInfo.InvariantCulture), float.Parse(data[2], CultureInfo.InvariantCulture));
		}
		
		/// <summary>
		/// Runs in two passes. First it takes rotation from the first KnivesInfo line that starts
		/// with the name, keeping the fresh KnifeInfo made by the caller if none matches. Then it
		/// reads PuzzleKnivesCoords/&lt;device&gt;/&lt;name&gt;: the header line places the main
		/// object, and each later line describes one sheet. An empty file returns before
		/// KnivesCropping is created.
		/// </summary>
		private void ReadPuzzleInfo(string ObjectName) {
			if (Infos == null) {
				ReadKnivesInfo();
			}
			// Check for parentobj info
			for (int i = 0; i < Infos.Length; i++) {
				if (Infos[i].StartsWith(ObjectName)) {
					KnifeInformation = CollectInfo(Infos[i]);
					break;
				}
			}
			
			// Fill from resources
			string FilePath = "PuzzleKnivesCoords/" + this.CurrentDeviceType;
			// 1) Parent object information
			string[] lines = EngineUtils.LoadText(FilePath + "/" + ObjectName, EngineUtils.LoadingMethod.FromResources).Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			if (lines.Length < 1) {	return; }
			
			PrepareMainObj(lines[0]);
			
			// Create dictionary
			KnifeInformation.ObjName = ObjToShow.name;
			KnifeInformation.ParentObj = ObjToShow;
			KnifeInformation.KnivesCropping = new Dictionary<string, SheetInfo>();
			KnifeInformation.SheetNames = new string[lines.Length-1]; 
			PuzzleInfoSet psi = new PuzzleInfoSet();
			psi.name = KnifeInformation.ObjName;
			psi.InfoString = lines[0];
			
			// 2) Other knives coordinates
			for (int i = 0; i < lines.Length-1; i++) {
				string[] LocalInfo = lines[i+1].Trim("\r".ToCharArray()).Split(";".ToCharArray());
				
				// Fill info
				string SName = LocalInfo[0];
				psi = new PuzzleInfoSet();
				psi.name = SName;
				psi.InfoString = lines[i+1].Trim("\r".ToCharArray());
				psi.RectString = LocalInfo[1];
				psi.PosString = LocalInfo[2];
				psi.LocalPosString = LocalInfo[3];
				
				// Parse rectangle string
				string[] pos = LocalInfo[1].Split(",".ToCharArray());
				Rect KCrop = new Rect();
				KCrop.width = float.Parse(pos[2], CultureInfo.InvariantCulture);
				KCrop.height = float.Parse(pos[3], CultureInfo.InvariantCulture);
				// Center must be set after width and height, because Rect.center moves x and y by
				// half the current size. For example, center (10,10) with size 4x2 gives x=8 and
				// y=9.
				KCrop.center = new Vector2(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture));
				
				SheetInfo currInfo = new SheetInfo();
				currInfo.SheetCollider = KCrop;
				
				// Parse position string
				pos = LocalInfo[2].Split(",".ToCharArray());
				currInfo.pos = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
				
				// Parse local position 
				pos = LocalInfo[3].Split(",".ToCharArray());
				currInfo.LocalPos = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
				
				// Add to dictionary...
				KnifeInformation.KnivesCropping.Add(SName, currInfo);
				KnifeInformation.SheetNames[i] = SName;
			}
		}
		
		/// <summary>
		/// Creates one object per sheet name, in SheetNames order. Names with no cropping entry are
		/// left as null slots, which later loops skip. Each sheet is first parented to Original at
		/// its pos, then its mesh is rotated. After that it is moved under ParentObj at LocalPos
		/// with a BoxCollider sized from the file rectangle.
		/// </summary>
		private GameObject[] MakeNewPuzzleKnives(GameObject Original, float rotation, KnifeInfo aKnife) {
			GameObject[] Sheets = new GameObject[KnifeInformation.SheetNames.Length];
			float shiftX = 0;
			float shiftY = 0; 
			Vector3 Rotation = new Vector3(0, 0, rotation);
			Vector3 Shift = Vector3.zero;
			Vector3 Scale = Vector3.one;

			// загрузка листков
			for (int i = 0; i < aKnife.SheetNames.Length; i++) {

				string SName = aKnife.SheetNames[i];
				Sheets[i] = null;
				if (!aKnife.KnivesCropping.ContainsKey(SName)) {
					continue;
				}
				
				Vector3 LocalPos = aKnife.KnivesCropping[SName].pos;
				string FilePath = "PuzzleData/KnivesTextures/" + SName;
				GameObject SheetPart = ButtonObj.CreateObjectFromTexture(SName, FilePath, 0);
				SheetPart.transform.parent = Original.transform;
				SheetPart.transform.localPosition = LocalPos;
				
				
				// Сформировать новый объект, к-рый наложить позже на фон. 
				
				// Сдвигаем и вращаем...
				MeshFilter MF = SheetPart.GetComponent<MeshFilter>();
				Vector3[] vertices = MF.sharedMesh.vertices;
				Vector3[] newVertices = new Vector3[vertices.Length];
				Vector2[] uvs = MF.sharedMesh.uv;
				
				Quaternion BoxRotationOnly = Quaternion.Euler(Rotation);
				// Shift is zero and scale is one, so the matrix only rotates about z by the knife
				// rotation.
				Matrix4x4 matrix = Matrix4x4.TRS(Shift, BoxRotationOnly, Scale);
				for(int nVI=0; nVI<vertices.Length; nVI++) {
					// применить матрицу к вершинам и нормалям
					newVertices[nVI] = matrix.MultiplyPoint3x4(vertices[nVI]);
					// The UVs are rotated by the same quaternion through an implicit
					// Vector2/Vector3 conversion, so texture coordinates turn along with the
					// vertices.
					uvs[nVI] = BoxRotationOnly * uvs[nVI];
				}			
				// Writing sharedMesh changes the mesh asset itself, so every renderer using that
				// mesh sees the rotation.
				MF.sharedMesh.vertices = newVertices;
				MF.sharedMesh.RecalculateBounds();
				MF.sharedMesh.RecalculateNormals();

				Sheets[i] = SheetPart;
				aKnife.KnivesCropping[SName].gObj = SheetPart;
				
				// повторно достаем...
				BoxCollider BC = SheetPart.GetComponent<BoxCollider>();
				if (BC == null) {
					BC = SheetPart.AddComponent<BoxCollider>();
				}
				SheetInfo CurrCoords = aKnife.KnivesCropping[SName];
				Rect coords = CurrCoords.SheetCollider;
				BC.size = new Vector3(coords.width, coords.height, 1);
				// The collider center z takes the sheet's world z, read while the sheet is still
				// under Original.
				BC.center = new Vector3(coords.center.x, coords.center.y, SheetPart.transform.position.z);
				
	
				SheetPart.transform.parent = aKnife.ParentObj.transform;
				SheetPart.transform.localPosition = CurrCoords.LocalPos;

			}
			
			return Sheets;
		}	
	
		private void MakeNewPuzzle() {
			// Инициализируем куски
			this.PuzzlesList = MakeNewPuzzleKnives(KnifeInformation.ParentObj, KnifeInformation.rotation, KnifeInformation);

			GameObject Original = KnifeInformation.ParentObj;
			// The clone's pixel size is the background renderer's world bounds, truncated to int;
			// for example, bounds of 512.7 x 300.2 give 512 x 300.
			Texture NewBackground = CutPartOfImage.CloneBackground((int)Original.GetComponent<Renderer>().bounds.size.x, (int)Original.GetComponent<Renderer>().bounds.size.y, 
		                                                       Original.GetComponent<Renderer>().sharedMaterial, 0);

			// А тут мы выделяем их в отдельные.
			CreatePuzzleSheets(NewBackground, Original, Original, KnifeInformation.rotation, PuzzlesList);
		}
		
		/// <summary>
		/// For each sheet, builds a placeholder copy with a 0.45 alpha shader in PuzzlePlaces, and
		/// gives the sheet itself a full-opacity image cut from the same region of tex. Sheets are
		/// moved under a new "dummy" child of Background at their original local positions.
		/// PuzzlePlaces is then aligned in x/y to Original.
		/// </summary>
		private void CreatePuzzleSheets(Texture tex, GameObject Original, GameObject Background, float rotation, GameObject[] Puzzles) {
			float shiftX = 0;
			float shiftY = 0; 
			
			// Dummy
			dummyObj = new GameObject("dummy");
			dummyObj.transform.parent = Background.transform;
			dummyObj.transform.localPosition = Vector3.zero;
			
			for (int i = 0; i < Puzzles.Length; i++) {
				if (Puzzles[i] == null) continue;
				
				// positioning...
				Vector3 pos = Puzzles[i].transform.localPosition;
				float posX = pos.x;
				float posY = pos.y;
				
				GameObject Puzzle = Puzzles[i];
				// placeholder...
				GameObject img = GameObject.Instantiate(Puzzle);
				// Instantiate without a parent puts the copy at the root, so lossyScale is needed
				// to keep the sheet's on-screen size.
				img.transform.localScale = Puzzle.transform.lossyScale;
		
				Texture PuzzleTexture = Puzzles[i].GetComponent<Renderer>().sharedMaterial.mainTexture;

				Material MatCopyDraft = Puzzle.GetComponent<Renderer>().sharedMaterial; // Stone
				Material MatCopy = new Material(Puzzle.GetComponent<Renderer>().sharedMaterial.shader); // material with puzzles shader

				// replace base texture with crop, set puzzles texture
				MatCopy.SetTexture("_MainTex", PuzzleTexture);	// Puzzles texture
				MatCopy.SetTexture("_FillTex", Puzzle.GetComponent<Renderer>().sharedMaterial.mainTexture);
				MatCopy.SetFloat("_alpha", 0.45f);
				img.GetComponent<Renderer>().material = MatCopy;

				// Set drawing order, position
				Puzzle.transform.localPosition = new Vector3(posX, posY, -EngineObjects.zStackManager.Heap_zStep * (2+i+1));
				
				// Make image
				Rect rect = new Rect(posX + Background.GetComponent<Renderer>().bounds.extents.x - Puzzle.GetComponent<Renderer>().bounds.size.x/2, 
				                     posY + Background.GetComponent<Renderer>().bounds.extents.y  - Puzzle.GetComponent<Renderer>().bounds.size.y/2,
				                     Puzzle.GetComponent<Renderer>().bounds.size.x, 
				                     Puzzle.GetComponent<Renderer>().bounds.size.y);
				
				// Making...
				CutPartOfImage.MakePuzzleImage(tex, rect, img, 0.45f, rotation, "Custom/PuzzleSheetBackground");
				
				// Apply same to new texture
				CutPartOfImage.MakePuzzleImage(tex, rect, Puzzle, 1f, rotation, "Custom/PuzzleShader");
				
				// Save gObj into knife list
				KnifeInformation.KnivesCropping[Puzzle.name].gObj = Puzzle;

				// Save gObj into dummy
				Puzzle.transform.parent = dummyObj.transform;
				Puzzle.transform.localPosition = pos;
				
				img.transform.parent = PuzzlePlaces.transform;
				Vector3 placement = Puzzle.transform.localPosition;
				// Places the placeholder 10 units behind its sheet in local z.
				placement.z += 10;
				img.transform.localPosition = placement; // in local
			}
			
			// Setting parent keeps the world position. Briefly making Original the parent and
			// zeroing local x/y therefore moves PuzzlePlaces onto Original's x/y while keeping its
			// depth, and the old parent is then restored.
			Transform p = PuzzlePlaces.transform.parent;
			PuzzlePlaces.transform.parent = Original.transform;
			PuzzlePlaces.transform.localPosition = new Vector3(0, 0, PuzzlePlaces.transform.localPosition.z);
			PuzzlePlaces.transform.parent = p;
			dummyObj.transform.localPosition = Vector3.zero;

		}
		
		/// <summary>
		/// Reads the same header as PrepareMainObj without changing any object. It returns the
		/// header x and y, with the after-positioning scale in z, or Vector3.zero if the file has
		/// no lines. It also overwrites both scale fields.
		/// </summary>
		public Vector3 GetPosAndScale(string ObjectName) {
			CurrentDeviceType = EngineObjects.DeviceObj.DeviceScreen.ToString();
			
			// Fill from resources
			string FilePath = "PuzzleKnivesCoords/" + this.CurrentDeviceType;
			// 1) Parent object information
			string[] lines = EngineUtils.LoadText(FilePath + "/" + ObjectName, EngineUtils.LoadingMethod.FromResources).Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			if (lines.Length < 1) {	return Vector3.zero; }
			
			string[] data = lines[0].Split(";".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			
			// First goes pos info
			int currIndex = 1;
			this.ObjScaleForCropping = float.Parse(data[currIndex], CultureInfo.InvariantCulture);
			currIndex++;
			this.ObjScaleAfterPositioning = float.Parse(data[currIndex], CultureInfo.InvariantCulture);
			currIndex++;
			data = data[currIndex].Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
			
			Vector3 ResultingData = new Vector3(float.Parse(data[0], CultureInfo.InvariantCulture), float.Parse(data[1], CultureInfo.InvariantCulture), this.ObjScaleAfterPositioning);
			return ResultingData;
		}
		
		/// <summary>
		/// Must run on a fresh object, because OriginalPositions.Add throws if any sheet shares a
		/// name with the parent or with another sheet. The CutPartOfImage render textures are
		/// released before any new images are made.
		/// </summary>
		public void MakeDistributedPuzzle(GameObject gObj) {

			ResultingObjSet = new List<GeneralGameObject>();
			OrigZ = gObj.transform.position.z;
			CurrentDeviceType = EngineObjects.DeviceObj.DeviceScreen.ToString();
			
			// Get object knives type...
			ObjToShow = gObj;
			KnifeInformation = new KnifeInfo();
			
			// Recovers
			CutPartOfImage.ReleaseRenderTextures();
			// The scale is reset to one before PrepareMainObj applies the cropping scale, so that
			// scale is not multiplied onto an earlier one.
			ObjToShow.transform.localScale = Vector3.one;
			ObjToShow.SetActive(true); // active only once...
			
			// Make puzzle about it
			ReadPuzzleInfo(ObjToShow.name);
			
			// Наполняем PuzzlePlaces
			PuzzlePlaces = new GameObject("PuzzlePlaces");
			MakeNewPuzzle();
			
			// The after-positioning scale is applied only after all images are cut at the cropping
			// scale.
			KnifeInformation.ParentObj.transform.localScale = new Vector3(ObjScaleAfterPositioning, ObjScaleAfterPositioning, 1);
			OriginalPositions = new Dictionary<string,Vector3>();
			OriginalPositions.Add(ObjToShow.name, KnifeInformation.ParentObj.transform.position);
			
			GeneralGameObject ggo = new GeneralGameObject(KnifeInformation.ParentObj);
			Vector3 pos = KnifeInformation.ParentObj.transform.position;
			pos.z = OrigZ;
			ResultingObjSet.Add(ggo);
			
			// Складываем стопкой...
			KnifeInformation.ParentObj.transform.position = pos;
			
			float shiftZ = OrigZ - 5; 
			
			// Loop through all sheets and append them to accumulator...
			foreach ( KeyValuePair<string, SheetInfo> pair in KnifeInformation.KnivesCropping ) {
				SheetInfo sInfo = pair.Value;
				pos = sInfo.LocalPos;
				// Every sheet gets local z -25, the same plane, so FinalPos is its world position
				// when assembled in place.
				pos.z = -25;
				
				// все одинаковые и в одной плоскости
				sInfo.gObj.transform.localPosition = pos;
				
				// Pos...
				ggo = new GeneralGameObject(sInfo.gObj);
				ggo.FinalPos = sInfo.gObj.transform.position;
				
				pos = sInfo.pos;
				pos.z = shiftZ;
				// OrigPos is the scattered start position from the file, with depth OrigZ - 5.
				ggo.OrigPos = pos;
				
				ResultingObjSet.Add(ggo);
				
				OriginalPositions.Add(sInfo.gObj.name, sInfo.pos);
				
				// Создаем кнопочку...
				ButtonObj.CreateButtonObj(sInfo.gObj, ButtonAreaType.RectBtn, ButtonGroupType.Draggable, ButtonType.TactButton);
			}

			// Placeholders are put 5 units in front of the dummy's world depth, keeping their own
			// x/y.
			pos = dummyObj.transform.position;
			shiftZ = pos.z - 5;
			foreach (Transform puzzle in PuzzlePlaces.transform) {
				pos = puzzle.transform.position;
				pos.z = shiftZ;
				puzzle.transform.position = pos;
			}
			
			// PuzzlePlaces first takes the dummy's world scale. Setting the parent then keeps that
			// world scale, so placeholders stay aligned as the dummy moves.
			PuzzlePlaces.transform.localScale = dummyObj.transform.lossyScale;
			PuzzlePlaces.transform.parent = dummyObj.transform;
		}

	}
}
