/*
 * Draws a jagged lightning line between two transforms into a LineRenderer, using recursive
 * midpoint displacement. LateUpdate, or ForceUpdate, rebuilds the point list from the current
 * transform positions. Draw only moves the transforms, so the new path shows on the next render.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
[ExecuteInEditMode]
public class Lightning : MonoBehaviour {
	public Transform start;
	public Transform end;

	public float startOffset;
	public float endOffset;

	public float yOffset;
	public float detail = 1f;
	public float displacement = 15f;

	LineRenderer m_lineRender;
	List<Vector3> m_points;

	void Awake() {
		m_lineRender = GetComponent<LineRenderer>();
		m_points = new List<Vector3>();
	}

	void LateUpdate() {
		// While paused the line is not rebuilt, so the last shape stays frozen.
		if(Time.timeScale != 0) {
			if (start == null || end == null) {
				return;
			}

			Render(start.position, end.position);
		}
	}
	
	public void Draw(Vector3 from, Vector3 to) {
		if (start == null || end == null) {
			return;
		}

		start.position = from;
		end.position = to;
	}

	void Render(Vector3 start, Vector3 end) {
		m_points.Clear();

		Vector3 startToEnd = (end - start).normalized;
		Vector3 p1 = start + this.startOffset * startToEnd + Vector3.up * this.yOffset;
		Vector3 p2 = end - this.endOffset * startToEnd + Vector3.up * this.yOffset;
		// The clamp keeps the recursion finite. Each level halves displace, so 15 with detail 1
		// splits four times (15, 7.5, 3.75, 1.875) and adds 16 points.
		if(detail < 0.01f) {
			detail = 0.01f;
		}
		CollectLinPos(p1, p2, displacement);
		// Leaves add only their start point, so the final endpoint is appended here to close the
		// line.
		m_points.Add(p2);
		m_lineRender.positionCount = m_points.Count;
		for (int i = 0; i < m_points.Count; i++) {
			m_lineRender.SetPosition(i, m_points[i]);
		}
	}

	/// <summary>
	/// 递归寻找闪电路线
	/// </summary>
	void CollectLinPos(Vector3 startPos, Vector3 destPos, float displace) {
		if (displace < detail) {
			m_points.Add(startPos);
		} else {
			//偏移的范围
			float mid_x = (startPos.x + destPos.x) / 2;
			float mid_y = (startPos.y + destPos.y) / 2;
			float mid_z = (startPos.z + destPos.z) / 2;
			//用随机数范围调整中点
			mid_x += (float)(UnityEngine.Random.value - 0.5) * displace;
			mid_y += (float)(UnityEngine.Random.value - 0.5) * displace;
			mid_z += (float)(UnityEngine.Random.value - 0.5) * displace;
			Vector3 midPos = new Vector3(mid_x, mid_y, mid_z);
			//分形算法：对2条线段分别再次细分
			CollectLinPos(startPos, midPos, displace / 2);
			CollectLinPos(midPos, destPos, displace / 2);
		}
	}

	public void ForceUpdate() {
		LateUpdate();
	}
}
