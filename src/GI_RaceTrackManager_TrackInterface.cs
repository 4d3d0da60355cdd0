/*
 * A cross-section of the track. Its position is snapped down onto geometry by a raycast, its local
 * axes come from its rotation, and its wall nodes lie half the width along Right on either side.
 * Race-line nodes are placed between the walls by their T fraction. Setters recompute derived data
 * in dependency order: axes, then wall nodes, then race-line positions.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GI_RaceTrackManager_TrackInterface {


	// Position. Rotation is based at tile center and calculated on the fly through transform is not generated.	
	public Vector3 Position = Vector3.zero;
	public Quaternion Rotation = Quaternion.identity;
	public Vector3 Look;
	public Vector3 Right;
	public Vector3 Up;
	public float Width = 1.0f;
	public float Radius = 5.0f;
	
    public Vector3 LeftWallNode;
	public Vector3 RightWallNode;
	
	// Keep track of this track's distance information
	private float TrackDistance;
	
    // The generated race line reside on the track interface
    public List< GI_RaceTrackManager_RaceLineNode > RaceLineNodes = new List<GI_RaceTrackManager_RaceLineNode>();
	
	/// <summary>
	/// The axes must be derived before SetPosition, because the wall nodes use Right.
	/// </summary>
	public GI_RaceTrackManager_TrackInterface(Vector3 pos, Quaternion rot, float width, LayerMask castlayers)
	{
		Rotation = rot;
		Width = width;
		GI_Math.LocalAxisFromQuaternion(rot,out Right, out Up, out Look);
		SetPosition(pos,castlayers);
	}

	public void SetPosition(Vector3 pos, LayerMask castmask)
	{
		// refine position by raycasting down
         Position.x = pos.x;
         Position.y = pos.y;
         Position.z = pos.z;

         RaycastHit hit;
         hit = new RaycastHit();
         // Casts down from y = 99999. If nothing in castmask is hit, the given y is kept.
         Ray ray = new Ray(new Vector3(Position.x,99999.0f,Position.z),-Vector3.up);

         if(Physics.Raycast(ray, out hit, Mathf.Infinity, castmask.value))
         {
             Position.y = hit.point.y;
         }
		 
         // ...and update... 
         CalculateWallNodes();
		 // Wall nodes come first, because race-line positions are interpolated between them.
		 RecalculateRaceLineNodes();
	}
	
	public void CalculateWallNodes()
	{
        // calculate wall nodes
        LeftWallNode.x = Position.x - Right.x * (Width * 0.5f);
        LeftWallNode.y = Position.y - Right.y * (Width * 0.5f);
        LeftWallNode.z = Position.z - Right.z * (Width * 0.5f);
        RightWallNode.x = Position.x + Right.x * (Width* 0.5f);
        RightWallNode.y = Position.y + Right.y * (Width * 0.5f);
        RightWallNode.z = Position.z + Right.z * (Width * 0.5f);		
	
	}
	
	public void RecalculateRaceLineNodes()
	{
 		GI_RaceTrackManager_RaceLineNode rlNode;
        int size = RaceLineNodes.Count;
        
        Vector3 difference = RightWallNode - LeftWallNode;
        for (int i = 0;i < size;++i)
        {
           rlNode = RaceLineNodes[i];
            // T = 0 lies on the left wall, 1 on the right wall and 0.5 at the centre.
            rlNode.Position = LeftWallNode + difference * rlNode.T;
        }
	}
	
    public void RecalculateRaceLineNode(int i, float t)
    {
        // An out-of-range index is ignored without any change.
        if(i < 0 || i > RaceLineNodes.Count - 1)
        {
            return;
        }

        RaceLineNodes[i].T = t;
        Vector3 difference = RightWallNode - LeftWallNode;
        RaceLineNodes[i].Position = LeftWallNode + difference * RaceLineNodes[i].T;
    }
   
	// Track Distance queries
	public void SetTrackDistance(float distance)
	{
		// Negative distances are stored as 0.
		if (distance < 0.0f)	// needs to have a valid distance
		{
			distance = 0.0f;
		}
		
		TrackDistance = distance;
	}
	
	public float GetTrackDistance()
	{
		return TrackDistance;
	}
	
	
    /// <summary>
    /// The new node copies Speed and T from the node at the same index in pinterface, or from its
    /// last node when it has fewer. For example, adding a third node against a 2-node neighbour
    /// copies from that neighbour's node 1. With no neighbour it uses speed 100 at the centre.
    /// </summary>
    public void AddRaceLineNode(GI_RaceTrackManager_TrackInterface pinterface)
    {
        // First calculate Left and Right node positions
        CalculateWallNodes();

        GI_RaceTrackManager_RaceLineNode rlNode;
        int size = RaceLineNodes.Count;

		// cant have more than 5 race lines - otherwise they overlap
		if (size == 5)
		{
			return;	
		}
		
        rlNode = new GI_RaceTrackManager_RaceLineNode();

        RaceLineNodes.Add(rlNode);
        ++size;

        if(pinterface != null)
        {
            if(pinterface.RaceLineNodes.Count < size)
            {
                rlNode.Speed = pinterface.RaceLineNodes[pinterface.RaceLineNodes.Count -1].Speed;
                rlNode.T = pinterface.RaceLineNodes[pinterface.RaceLineNodes.Count - 1].T;
            }
            else
            {
                rlNode.Speed = pinterface.RaceLineNodes[size - 1].Speed;
                rlNode.T = pinterface.RaceLineNodes[size - 1].T;
            }
        }
        else
        {
            rlNode.Speed = 100.0f;
            rlNode.T = 0.5f;
        }
		
		Vector3 difference = RightWallNode - LeftWallNode;
        rlNode.Position = LeftWallNode + difference * rlNode.T;
		
    }

    /// <summary>
    /// An index past the end returns the last node. GetMatchingRaceLineNodeIndex applies the same
    /// clamp to the index itself.
    /// </summary>
    public GI_RaceTrackManager_RaceLineNode GetMatchingRaceLineNode(int index)
    {
        if (index > RaceLineNodes.Count - 1)
        {
            return RaceLineNodes[RaceLineNodes.Count - 1];
        }

        return RaceLineNodes[index];
    }

    public int GetMatchingRaceLineNodeIndex(int index)
    {
        if (index > RaceLineNodes.Count - 1)
        {
            return RaceLineNodes.Count - 1;
        }

        return index;
    }
	
     public bool DeleteRaceLineNode(int i)
     {
         // At least one race-line node is always kept. Both refusals return false without removing
         // anything.
         if(RaceLineNodes.Count <= 1)
         {
             return false;
         }

         if(i >= RaceLineNodes.Count)
         {
             return false;
         }
         RaceLineNodes.RemoveAt(i);

         return true;
     }

    /// <summary>
    /// Only the wall nodes are recomputed here. Race-line positions change on the next
    /// RecalculateRaceLineNodes.
    /// </summary>
    public void SetWidth(float w)
    {
        Width = w;
        CalculateWallNodes();
    } 
	
	public void SetRotation(Quaternion rot)
	{
		GI_Math.LocalAxisFromQuaternion(rot,out Right, out Up, out Look);
		Rotation = rot;
		CalculateWallNodes();
		RecalculateRaceLineNodes();
	}
}
