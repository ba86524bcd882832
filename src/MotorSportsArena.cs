/*
 * Builds a random horizontal track of sprite pieces at Start. It places a start piece, then
 * trackLength middle pieces chosen by a small state machine over four piece kinds, then an end
 * piece. Each piece sits to the right of the previous one, offset by the previous sprite's width.
 * All instances are kept in loadedPieces and destroyed along with this component.
 */
using UnityEngine;

public class MotorSportsArena : MonoBehaviour
{
	/// <summary>
	/// The start piece is placed here; during Start this is overwritten with each new middle
	/// piece's position.
	/// </summary>
	public Vector3 previousPosition;

	public int trackLength = 10;

	GameObject[] piecesFlat;
	GameObject[] piecesRoofStart;
	GameObject[] piecesRoofContinue;
	GameObject[] piecesRoofEnd;
	GameObject[] loadedPieces;

	string path = "Motorsports/LevelPieces/";
	string pathFlat = "Motorsports/LevelPieces/Flat/";
	string pathRoofStart = "Motorsports/LevelPieces/RoofStart/";
	string pathRoofContinue = "Motorsports/LevelPieces/RoofContinue/";
	string pathRoofEnd = "Motorsports/LevelPieces/RoofEnd/";

	/// <summary>
	/// Starting at 3 means the first middle piece is RoofContinue or RoofEnd.
	/// </summary>
	int currentPieceType = 3; // RoofContinue

	void Start()
	{
		piecesFlat = Resources.LoadAll<GameObject>(pathFlat);
		piecesRoofStart = Resources.LoadAll<GameObject>(pathRoofStart);
		piecesRoofContinue = Resources.LoadAll<GameObject>(pathRoofContinue);
		piecesRoofEnd = Resources.LoadAll<GameObject>(pathRoofEnd);

		// Two extra slots hold the start and end pieces around the trackLength middle pieces.
		loadedPieces = new GameObject[trackLength + 2];

		GameObject firstPiece = (GameObject)Instantiate(Resources.Load(path + "StartPiece"));
		float previousWidth = firstPiece.GetComponent<SpriteRenderer>().bounds.size.x;
		firstPiece.transform.position = new Vector3(previousPosition.x, previousPosition.y, previousPosition.z);
		loadedPieces[0] = firstPiece;

		for (int i = 0; i < trackLength; i++)
		{
			if (currentPieceType == 1) // Flat
			{
				// Random.Range with ints excludes the max, so this gives 1 or 2. Transitions: Flat
				// goes to Flat or RoofStart, RoofStart and RoofContinue go to RoofContinue or
				// RoofEnd, and RoofEnd goes to Flat.
				currentPieceType = Random.Range(1, 3); // flat or RoofStart
			}
			else if (currentPieceType == 2) // RoofStart
			{
				currentPieceType = Random.Range(3, 5); // RoofContinue or RoofEnd
			}
			else if (currentPieceType == 3) // RoofContinue or start
			{
				currentPieceType = Random.Range(3, 5); // RoofContinue or RoofEnd
			}
			else if (currentPieceType == 4) // RoofEnd
			{
				currentPieceType = 1; // flat
			}

			int r = 0;
			GameObject g = null;
			if (currentPieceType == 1)
			{
				// LoadAll counts only bound the index; the piece is loaded by name, so each
				// folder's assets must be named Piece0 up to PieceN-1.
				r = Random.Range(0, piecesFlat.Length);
				g = (GameObject)Instantiate(Resources.Load(pathFlat + "Piece" + r));
			}
			else if (currentPieceType == 2)
			{
				r = Random.Range(0, piecesRoofStart.Length);
				g = (GameObject)Instantiate(Resources.Load(pathRoofStart + "Piece" + r));
			}
			else if (currentPieceType == 3)
			{
				r = Random.Range(0, piecesRoofContinue.Length);
				g = (GameObject)Instantiate(Resources.Load(pathRoofContinue + "Piece" + r));
			}
			else if (currentPieceType == 4)
			{
				r = Random.Range(0, piecesRoofEnd.Length);
				g = (GameObject)Instantiate(Resources.Load(pathRoofEnd + "Piece" + r));
			}
			else
			{
				Debug.LogError("Unsupported piece!");
			}

			// Shifts x by the previous piece's width and keeps y and z. Example: start at x=0 with
			// width 4 puts this piece at 4; if it is 6 wide, the next goes at 10.
			g.transform.position = new Vector3(previousPosition.x + previousWidth, previousPosition.y, previousPosition.z);
			previousWidth = g.GetComponent<SpriteRenderer>().bounds.size.x;
			previousPosition = g.transform.position;

			loadedPieces[i + 1] = g;
		}

		// The end piece is placed after the last middle piece; its own width is never needed.
		GameObject lastPiece = (GameObject)Instantiate(Resources.Load(path + "EndPiece"));
		lastPiece.transform.position = new Vector3(previousPosition.x + previousWidth, previousPosition.y, previousPosition.z);
		loadedPieces[loadedPieces.Length - 1] = lastPiece;
	}

	void OnDestroy()
	{
		for (int i = 0; i < loadedPieces.Length; i++)
		{
			GameObject g = loadedPieces[i];
			Destroy(g);
		}
	}
}
