using UnityEngine;

/*
 	블럭 서브렉스 운용을 위한 정보
 	블럭들을 이 정보를 받아 처리한다
	이 인터페이스를 상속받아 데이터베이스나 로컬메서드로 조각 배치 정보를 만들면 된다
	*/
public interface BlockCoordinate
{
	int width	{ get; set; }
	int height	{ get; set; }
	float size	{ get; set; }
	
	float SizeX	{ get; } 	// 실제 세로
	float SizeY	{ get; } 	// 실제 가로
	
	/// <summary>
	/// Implementations convert between flat index, puzzle Point and world position.
	/// </summary>
	bool Contains(Point point);						// 인덱스 접근 가능 여부
	
	Point IndexToPuzzle(int index);					// 인덱스에서 퍼즐 좌표로 변경
	
	int PuzzleToIndex(int x, int y);					// 퍼즐에서 인덱스로 변경
	int PuzzleToIndex(Point point);
	
	Point WorldToPuzzle(Vector3 position);			// 월드에서 퍼즐로 변경 (z좌표는 무시된다)
	
	Vector3 PuzzleToWorld(Point point);				// 퍼즐에서 월드 좌표로 변경
	Vector3 PuzzleToWorld(float x, float y);

}

/// <summary>
/// NONE is 0, so a default DIRECTION means no direction.
/// </summary>
public enum DIRECTION	{ NONE = 0, UP = 1, DOWN = 2, LEFT = 3, RIGHT = 4, RANDOM = 5 }

public enum STRETCH_SIDE { VIRTICAL, HORIZONTAL, BOTH }
