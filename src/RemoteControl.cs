/*
 * Editor-time placement helper that keeps a mesh object at a stored offset from a placement parent
 * and can snap it to the parent's renderer bounds on each axis. Update and OnRenderObject both
 * call Refresh. Refresh compares current bounds, alignment modes and offsets with snapshots from
 * earlier calls and, on a change, either re-derives the offset or moves the object to follow its
 * parent, then applies alignment. SetPlacementParent keeps parent and child links two-way, and
 * RotateWithChildren briefly nests the subtree's transforms so it turns as one. In play mode or a
 * built player the object destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class RemoteControl : MonoBehaviour {
    /// <summary>
    /// When this is unset, Update destroys the object while editing.
    /// </summary>
    public GameObject controller;
    public RemoteControl placementParent;
    /// <summary>
    /// World-space offset from the parent's transform position, or the absolute world position when
    /// there is no parent.
    /// </summary>
    public Vector3 displacement = new Vector3();
    public bool manualDisplacement = false;

    /// <summary>
    /// Reverse links to remotes whose placementParent is this one, kept in step by
    /// SetPlacementParent; stays null until a child is first added or a link method creates it.
    /// </summary>
    public List<RemoteControl> placementChildren;

    /// <summary>
    /// When set, Refresh copies scale into localScale. After every applied refresh, scale is
    /// overwritten with the current localScale, so otherwise it just mirrors it.
    /// </summary>
    public bool manualScale = false;
    public Vector3 scale;

    [HideInInspector]
    public bool destroyable = true;
    [HideInInspector]
    public bool duplicable = true;
    [HideInInspector]
    public bool rotatable = true;


    public bool isActive = true;

    public bool showChildrenBounds = false;

    public Transform remotesParent;

    /// <summary>
    /// Shared by all instances while a new parent is being picked: gizmos then hide the red
    /// current-parent box and draw pickParentNew in yellow.
    /// </summary>
    public static bool pickParent = false;
    public static RemoteControl pickParentTarget = null;
    public static RemoteControl pickParentNew = null; //Remote selected form list of remotes
    private static bool showPlacementBounds = true;

    public BoxAlignment alignX;
    public BoxAlignment alignY;
    public BoxAlignment alignZ;

    /// <summary>
    /// Bounds snapshots compared in Refresh to detect moves or resizes; the parent snapshot is
    /// updated only when the parent bounds changed.
    /// </summary>
    private Bounds oldPlacementBounds;
    private Bounds oldPlacementParentBounds;

    public float alignXOffset = 0;
    public float alignYOffset = 0;
    public float alignZOffset = 0;
    /// <summary>
    /// Values seen on the previous Refresh call, rewritten on every call whether or not anything
    /// changed, so each edit is acted on once.
    /// </summary>
    private BoxAlignment alignXOld;
    private BoxAlignment alignYOld;
    private BoxAlignment alignZOld;
    private float alignXOffsetOld;
    private float alignYOffsetOld;
    private float alignZOffsetOld;

    /// <summary>
    /// Counts consecutive Refresh calls with no change, stopping at 2; reset to 0 whenever a change
    /// is applied.
    /// </summary>
    private int recentUpdated = 0;
    
    /// <summary>
    /// Set in OnEnable and read by GetPlacementBounds, so the object needs a MeshRenderer and its
    /// bounds cannot be read before OnEnable runs.
    /// </summary>
    MeshRenderer renderer;

    /// <summary>
    /// Colors: red for the current parent, yellow for the candidate parent while picking, white for
    /// this object, green for each child when showChildrenBounds is set.
    /// </summary>
    void OnDrawGizmosSelected() {
        if (placementParent != null && !pickParent) {
            Bounds parentBounds = GetPlacementParentBounds();
            Gizmos.color = new Color(1, 0, 0);
            DrawFatWireCube(parentBounds.center, parentBounds.size);
        }
        
        if (pickParent && pickParentNew != null) {
            Bounds parentBoundsNew = pickParentNew.GetPlacementBounds();
            Gizmos.color = new Color(1, 1, 0);
            DrawFatWireCube(parentBoundsNew.center, parentBoundsNew.size);
        }

        if (showPlacementBounds) {
            Bounds bounds = GetPlacementBounds();
            Gizmos.color = Color.white;
            DrawFatWireCube(bounds.center, bounds.size);
        }

        
        if (showChildrenBounds && placementChildren != null) {
            foreach (RemoteControl r in placementChildren) {
                if (r != null) {
                    Bounds bounds = r.GetPlacementBounds();
                    Gizmos.color = new Color(0, 1, 0);
                    DrawFatWireCube(bounds.center, bounds.size);
                }
            }
        }
    }

    /// <summary>
    /// Draws thirteen boxes: the box itself plus copies shifted 0.005 and 0.0005 along each of the
    /// six directions, which thickens the drawn edges.
    /// </summary>
    private void DrawFatWireCube(Vector3 center, Vector3 size) {
        Gizmos.DrawWireCube(center, size);
        Gizmos.DrawWireCube(center + Vector3.right * 0.005f, size);
        Gizmos.DrawWireCube(center + Vector3.left * 0.005f, size);
        Gizmos.DrawWireCube(center + Vector3.up * 0.005f, size);
        Gizmos.DrawWireCube(center + Vector3.down * 0.005f, size);
        Gizmos.DrawWireCube(center + Vector3.forward * 0.005f, size);
        Gizmos.DrawWireCube(center + Vector3.back * 0.005f, size);
        Gizmos.DrawWireCube(center + Vector3.right * 0.0005f, size);
        Gizmos.DrawWireCube(center + Vector3.left * 0.0005f, size);
        Gizmos.DrawWireCube(center + Vector3.up * 0.0005f, size);
        Gizmos.DrawWireCube(center + Vector3.down * 0.0005f, size);
        Gizmos.DrawWireCube(center + Vector3.forward * 0.0005f, size);
        Gizmos.DrawWireCube(center + Vector3.back * 0.0005f, size);
    }

    /// <summary>
    /// Taking the displacement from the current position means the first UpdatePosition leaves the
    /// object where it already is.
    /// </summary>
    void OnEnable() {
        CalculateDisplacement();
        renderer = GetComponent<MeshRenderer>();
    }

    void Update() {
        // With ExecuteInEditMode, Update also runs while editing. In play mode or a player build
        // the object is destroyed immediately, so remotes exist only in the edit-mode scene.
        if (!Application.isEditor || Application.isPlaying) {
            DestroyImmediate(gameObject);
            return;
        } else {
            if (controller == null) {
                DestroyImmediate(gameObject);
                return;
            }

            Refresh();
        }
    }

    /// <summary>
    /// Runs whenever a camera renders, so editor repaints also refresh; Refresh itself does nothing
    /// in play mode.
    /// </summary>
    void OnRenderObject() {
        Refresh();
    }

    /// <summary>
    /// Storing the displacement first makes UpdatePosition keep the object exactly at newPosition,
    /// and later parent moves carry it from there.
    /// </summary>
    public void SetPosition(Vector3 newPosition) {
        transform.position = newPosition;
        CalculateDisplacement();
        UpdatePosition();
    }

    /// <summary>
    /// Returns early when nothing changed, so the frequent calls from Update and OnRenderObject do
    /// no placement work; forced skips all change checks.
    /// </summary>
    public void Refresh(bool forced = false) {
        if (Application.isEditor && !Application.isPlaying) {
            bool refreshed = forced;
            
            if (!refreshed) {
                if (!Utils.AreEqualBounds(oldPlacementParentBounds, GetPlacementParentBounds())) {
                    refreshed = true;
                }
            }
            
            if (!refreshed) {
                if (!Utils.AreEqualBounds(oldPlacementBounds, GetPlacementBounds())) {
                    refreshed = true;
                }
            }

            if (!refreshed) {
                if (alignX != alignXOld || alignY != alignYOld || alignZ != alignZOld) {
                    refreshed = true;
                }
            }

            if(!refreshed) {
                if(alignXOffset != alignXOffsetOld || alignYOffset != alignYOffsetOld || alignZOffset != alignZOffsetOld) {
                    refreshed = true;
                }
            }

            alignXOld = alignX;
            alignYOld = alignY;
            alignZOld = alignZ;
            alignXOffsetOld = alignXOffset;
            alignYOffsetOld = alignYOffset;
            alignZOffsetOld = alignZOffset;

            if (!refreshed) {
                if(recentUpdated < 2) {
                    recentUpdated++;
                }

                return;
            }
            recentUpdated = 0;

            // Example: parent at (0,0,0) and child at (2,0,0) give displacement (2,0,0). If the
            // parent moves to (5,0,0), its bounds differ, the displacement is kept, and
            // UpdatePosition puts the child at (7,0,0). If only the child moved, the displacement
            // is re-derived from its new position, so UpdatePosition leaves it there.
            bool parentBoundsChanged = false;
            if (!Utils.AreEqualBounds(oldPlacementParentBounds, GetPlacementParentBounds())) {
                parentBoundsChanged = true;
            }

            if (!parentBoundsChanged) {
                CalculateDisplacement();
            }

            UpdatePosition();
            
            if (parentBoundsChanged) {
                // Reading the parent bounds after UpdatePosition is valid because only this object
                // moved.
                oldPlacementParentBounds = Utils.CopyOfBounds(GetPlacementParentBounds());
            }

            if (manualScale) {
                transform.localScale = scale;
            }

            //Align everything during editor refresh
            EnforceAlignment(false);
            // Alignment runs after UpdatePosition, so it has the final say on aligned axes, and
            // with false it leaves displacement untouched. scale is then refreshed from
            // localScale.
            scale = transform.localScale;

            // Taking this snapshot after alignment means the snap itself is not seen as a change
            // on the next call.
            oldPlacementBounds = Utils.CopyOfBounds(GetPlacementBounds());
        }
    }

    //Placement Object bounds
    public Bounds GetPlacementBounds() {
        return renderer.bounds;
    }

    //Parent's object bounds
    public Bounds GetPlacementParentBounds() {
        if (placementParent != null) {
            return placementParent.GetPlacementBounds();
        }
        // With no parent this zero-size box at the origin never changes, so the parent check in
        // Refresh never fires and any alignment measures against the origin.
        return new Bounds(Vector3.zero, Vector3.zero);
    }

    //Parent's object position
    public Vector3 GetPlacementParentPosition() {
        if (placementParent != null) {
            return placementParent.transform.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Depth-first over placementChildren, children before self, skipping null entries; the
    /// recursion relies on the links forming no cycle.
    /// </summary>
    public void DoRecursiveCalculateDisplacement() {
        if (placementChildren != null) {
            foreach (RemoteControl r in placementChildren) {
                if (r != null) {
                    r.DoRecursiveCalculateDisplacement();
                }
            }
        }

        CalculateDisplacement();
    }

    /// <summary>
    /// Inverse of UpdatePosition, e.g. a child at (3,1,0) under a parent at (1,0,0) stores (2,1,0).
    /// </summary>
    public void CalculateDisplacement() {
        if (placementParent == null) {
            displacement = transform.position;
            return;
        } else {   
            displacement = transform.position - placementParent.transform.position;
        }
    }

    /// <summary>
    /// Re-derives only the axes whose alignment is not None; the other components keep their stored
    /// values. Without a parent nothing changes.
    /// </summary>
    public void CalculateDisplacementExceptAlignment() {
        if (placementParent != null) {
            if (alignX != BoxAlignment.None) {
                displacement.x = transform.position.x - placementParent.transform.position.x;
            }

            if (alignY != BoxAlignment.None) {
                displacement.y = transform.position.y - placementParent.transform.position.y;
            }

            if (alignZ != BoxAlignment.None) {
                displacement.z = transform.position.z - placementParent.transform.position.z;
            }
        }
    }

    /// <summary>
    /// Places the object from the stored displacement, so it moves unless the displacement was
    /// taken from its current position.
    /// </summary>
    public void UpdatePosition() {
        if (placementParent == null) {
            transform.position = displacement;
        } else {   
            transform.position = placementParent.transform.position + displacement;
        }
    }

    /// <summary>
    /// Child lists change only when the parent really changes, so passing the current parent just
    /// recomputes displacement. Clearing the parent resets all three alignments to None, and the
    /// displacement is then taken from the current position so the object stays put.
    /// </summary>
    public void SetPlacementParent(RemoteControl par) {
        if (placementParent != par) {
            if (placementParent != null) {
                placementParent.RemovePlacementChild(this);
            }
            if (par != null) {
                par.AddPlacementChild(this);
            }
        }
        placementParent = par;
        if (placementParent == null) {
            alignX = BoxAlignment.None;
            alignY = BoxAlignment.None;
            alignZ = BoxAlignment.None;
        }
        CalculateDisplacement();
    }

    /// <summary>
    /// Creates the list on first use and ignores a child that is already present.
    /// </summary>
    public void AddPlacementChild(RemoteControl child) {
        if (placementChildren == null) {
            placementChildren = new List<RemoteControl>();
        }

        if (!placementChildren.Contains(child)) {
            placementChildren.Add(child);
        }
    }

    /// <summary>
    /// A child not in the list is ignored; a null list is replaced by an empty one.
    /// </summary>
    public void RemovePlacementChild(RemoteControl child) {
        if (placementChildren == null) {
            placementChildren = new List<RemoteControl>();
        }

        if (placementChildren.Contains(child)) {
            placementChildren.Remove(child);
        }
    }

    /// <summary>
    /// Iterative depth-first search with an explicit stack that also returns true when search is
    /// this remote. Example: A has child B, which has child C; searching C from A pops A and pushes
    /// B, then pops B and finds C among its children. count mirrors the stack size, so the loop
    /// ends once every reachable remote was popped.
    /// </summary>
    public bool ContainsPlacementChildInSubtree(RemoteControl search) {
        Stack<RemoteControl> list = new Stack<RemoteControl>();
        list.Push(this);

        int count = 1;

        while (count > 0) {
            RemoteControl r = list.Pop();
            if (r != null) {
                if (r == search) {
                    return true;
                }

                if (r.placementChildren != null) {
                    foreach (RemoteControl r2 in r.placementChildren) {
                        if (r2 == search) {
                            return true;
                        }
                        list.Push(r2);
                    }
                }
            }

            count = list.Count;
        }

        return false;
    }

    /// <summary>
    /// Checks direct children only, not deeper descendants.
    /// </summary>
    public bool ContainsPlacementChild(RemoteControl child) {
        if (placementChildren == null) {
            placementChildren = new List<RemoteControl>();
        }

        return placementChildren.Contains(child);
    }

    /// <summary>
    /// Always takes index 0 and re-reads the count because SetPlacementParent(null) removes the
    /// child from this list through RemovePlacementChild. Null entries and children linked to
    /// another parent are removed directly, so each pass shrinks the list by one.
    /// </summary>
    public void DetachPlacementChildren() {
        if (placementChildren != null) {
            int childrenCount = placementChildren.Count;
            while (childrenCount > 0) {
                RemoteControl child = placementChildren[0];
                if (child != null && child.placementParent == this) {
                    child.SetPlacementParent(null);
                } else {
                    placementChildren.Remove(child);
                }

                childrenCount = placementChildren.Count;
            }
        }
    }

    /// <summary>
    /// Nests each remote's transform under its placement parent's transform across the subtree;
    /// topRemote is skipped, so its own transform parent is kept.
    /// </summary>
    public void DoRecursiveHierarchyParenting(RemoteControl topRemote = null) {
        if (placementChildren != null) {
            foreach (RemoteControl r in placementChildren) {
                if (r != null) {
                    r.DoRecursiveHierarchyParenting(topRemote);
                }
            }
        }

        if (topRemote == null || topRemote != this) {
            HierarchyParenting();
        }
    }

    /// <summary>
    /// Moves every remote in the subtree back under remotesParent, except topRemote.
    /// </summary>
    public void DoRecursiveHierarchyUnparenting(RemoteControl topRemote = null) {
        if (placementChildren != null) {
            foreach (RemoteControl r in placementChildren) {
                if (r != null) {
                    r.DoRecursiveHierarchyUnparenting(topRemote);
                }
            }
        }

        if (topRemote == null || topRemote != this) {
            HierarchyUnparenting();
        }
    }

    /// <summary>
    /// Turns the alignment of every remote in the subtree except topRemote, whose alignment is
    /// relative to its own parent and is not rotated.
    /// </summary>
    public void DoRecursiveRotateAlignment(Vector3 toRotate, RemoteControl topRemote = null) {
        if (placementChildren != null) {
            foreach (RemoteControl r in placementChildren) {
                if (r != null) {
                    r.DoRecursiveRotateAlignment(toRotate, topRemote);
                }
            }
        }

        if (topRemote == null || topRemote != this) {
            RotateAlignment(toRotate);
        }
    }

    private void HierarchyParenting() {
        if (placementParent != null) {
            transform.parent = placementParent.transform;
        }
    }

    private void HierarchyUnparenting() {
        transform.parent = remotesParent;
    }

    /// <summary>
    /// Only a y rotation of exactly 90 or -90 degrees changes anything. Any other value leaves all
    /// alignments and offsets as they were, and Y alignment is never changed.
    /// </summary>
    private void RotateAlignment(Vector3 toRotate) {
        BoxAlignment newAlignX = alignX;
        BoxAlignment newAlignY = alignY;
        BoxAlignment newAlignZ = alignZ;

        // Example: alignX LeftOut with offset 0.1 and alignZ Center with offset 0.2 become alignX
        // Center with offset 0.2 and alignZ RightOut with offset -0.1. The old Z mode moves to X
        // as is, while the old X mode is mirrored left to right.
        if (toRotate.y == 90f) {
            float tempOffset = alignZOffset;
            float tempOffset2 = -alignXOffset;
            alignXOffset = tempOffset;
            alignZOffset = tempOffset2;



            newAlignX = alignZ;

            switch (alignX) {
                case BoxAlignment.LeftOut:
                    newAlignZ = BoxAlignment.RightOut;
                    break;
                case BoxAlignment.LeftIn:
                    newAlignZ = BoxAlignment.RightIn;
                    break;
                case BoxAlignment.Center:
                    newAlignZ = BoxAlignment.Center;
                    break;
                case BoxAlignment.RightIn:
                    newAlignZ = BoxAlignment.LeftIn;
                    break;
                case BoxAlignment.RightOut:
                    newAlignZ = BoxAlignment.LeftOut;
                    break;
                   
                case BoxAlignment.None:
                    newAlignZ = BoxAlignment.None;
                    break;
            }
        }

        // Reverse of the +90 case: the old X mode moves to Z as is, the old Z mode is mirrored
        // into X, and offsets become X = -oldZ and Z = oldX.
        if (toRotate.y == -90f) {
            float tempOffset = -alignZOffset;
            float tempOffset2 = alignXOffset;
            alignXOffset = tempOffset;
            alignZOffset = tempOffset2;

            newAlignZ = alignX;

            switch (alignZ) {
                case BoxAlignment.LeftOut:
                    newAlignX = BoxAlignment.RightOut;
                    break;
                case BoxAlignment.LeftIn:
                    newAlignX = BoxAlignment.RightIn;
                    break;
                case BoxAlignment.Center:
                    newAlignX = BoxAlignment.Center;
                    break;
                case BoxAlignment.RightIn:
                    newAlignX = BoxAlignment.LeftIn;
                    break;
                case BoxAlignment.RightOut:
                    newAlignX = BoxAlignment.LeftOut;
                    break;
                case BoxAlignment.None:
                    newAlignX = BoxAlignment.None;
                    break;
            }
        }

        alignX = newAlignX;
        alignY = newAlignY;
        alignZ = newAlignZ;
    }

    /// <summary>
    /// Order matters. The subtree is nested under transforms so rotating this object carries the
    /// children, and it is unnested before the children's alignments turn. Displacements are
    /// recomputed last because every child's position moved. The rotation is applied in this
    /// object's local axes.
    /// </summary>
    public void RotateWithChildren(Vector3 toRotate) {
        DoRecursiveHierarchyParenting(this);
        transform.rotation *= Quaternion.Euler(toRotate);
        DoRecursiveHierarchyUnparenting(this);

        DoRecursiveRotateAlignment(toRotate, this);

        DoRecursiveCalculateDisplacement();
    }

    public void Duplicate() {
    }

    public void ResetToPrefab() {
    }

    /// <summary>
    /// An axis set to None is left alone. Axes are applied X, then Y, then Z, and each step writes
    /// transform.position.
    /// </summary>
    void EnforceAlignment(bool affectDisplacement = true) {

        switch (alignX) {
            case BoxAlignment.LeftOut:
                AlignXLeftOut(affectDisplacement);
                break;
            case BoxAlignment.LeftIn:
                AlignXLeftIn(affectDisplacement);
                break;
            case BoxAlignment.Center:
                AlignXCenter(affectDisplacement);
                break;
            case BoxAlignment.RightIn:
                AlignXRightIn(affectDisplacement);
                break;
            case BoxAlignment.RightOut:
                AlignXRightOut(affectDisplacement);
                break;
        }

        switch (alignY) {
            case BoxAlignment.LeftOut:
                AlignYLeftOut(affectDisplacement);
                break;
            case BoxAlignment.LeftIn:
                AlignYLeftIn(affectDisplacement);
                break;
            case BoxAlignment.Center:
                AlignYCenter(affectDisplacement);
                break;
            case BoxAlignment.RightIn:
                AlignYRightIn(affectDisplacement);
                break;
            case BoxAlignment.RightOut:
                AlignYRightOut(affectDisplacement);
                break;
        }

        switch (alignZ) {
            case BoxAlignment.LeftOut:
                AlignZLeftOut(affectDisplacement);
                break;
            case BoxAlignment.LeftIn:
                AlignZLeftIn(affectDisplacement);
                break;
            case BoxAlignment.Center:
                AlignZCenter(affectDisplacement);
                break;
            case BoxAlignment.RightIn:
                AlignZRightIn(affectDisplacement);
                break;
            case BoxAlignment.RightOut:
                AlignZRightOut(affectDisplacement);
                break;
        }
    }

    /// <summary>
    /// Acts as a toggle: choosing the mode that is already set clears it to None.
    /// </summary>
    public void SetAlignX(BoxAlignment newAlign) {
        if (newAlign == alignX) {
            alignX = BoxAlignment.None;
        } else {
            alignX = newAlign;
        }
    }

    /// <summary>
    /// Sets the position Utils returns for this object's bounds against the parent bounds, shifted
    /// by alignXOffset along world X. The stored displacement follows only when affectDisplacement
    /// is true; the Y and Z methods below work the same way on their own axes.
    /// </summary>
    public void AlignXLeftOut(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignXLeftOut(remoteBounds, parentBounds) + Vector3.right * alignXOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignXLeftIn(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignXLeftIn(remoteBounds, parentBounds) + Vector3.right * alignXOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignXCenter(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignXCenter(remoteBounds, parentBounds) + Vector3.right * alignXOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignXRightIn(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignXRightIn(remoteBounds, parentBounds) + Vector3.right * alignXOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignXRightOut(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignXRightOut(remoteBounds, parentBounds) + Vector3.right * alignXOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }
    
    public void SetAlignY(BoxAlignment newAlign) {
        if (newAlign == alignY) {
            alignY = BoxAlignment.None;
        } else {
            alignY = newAlign;
        }
    }

    public void AlignYLeftOut(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignYLeftOut(remoteBounds, parentBounds) + Vector3.up * alignYOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignYLeftIn(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignYLeftIn(remoteBounds, parentBounds) + Vector3.up * alignYOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignYCenter(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignYCenter(remoteBounds, parentBounds) + Vector3.up * alignYOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignYRightIn(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignYRightIn(remoteBounds, parentBounds) + Vector3.up * alignYOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignYRightOut(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignYRightOut(remoteBounds, parentBounds) + Vector3.up * alignYOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }
    
    public void SetAlignZ(BoxAlignment newAlign) {
        if (newAlign == alignZ) {
            alignZ = BoxAlignment.None;
        } else {
            alignZ = newAlign;
        }
    }

    public void AlignZLeftOut(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignZLeftOut(remoteBounds, parentBounds) + Vector3.forward * alignZOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignZLeftIn(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignZLeftIn(remoteBounds, parentBounds) + Vector3.forward * alignZOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignZCenter(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignZCenter(remoteBounds, parentBounds) + Vector3.forward * alignZOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignZRightIn(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignZRightIn(remoteBounds, parentBounds) + Vector3.forward * alignZOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }

    public void AlignZRightOut(bool affectDisplacement = true) {
        Bounds remoteBounds = GetPlacementBounds();
        Bounds parentBounds = GetPlacementParentBounds();

        transform.position = Utils.GetPositionAlignZRightOut(remoteBounds, parentBounds) + Vector3.forward * alignZOffset;

        if (affectDisplacement) {
            CalculateDisplacement();
        }
    }
}
