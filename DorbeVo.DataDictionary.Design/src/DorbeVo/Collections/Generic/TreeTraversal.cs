namespace DorbeVo.Collections.Generic
{
    /// <summary>
    /// Describes the way in which you want your tree to be traversed.
    /// </summary>
    /// <remarks>
    /// These traversal types can be referenced multiple times on a page
    /// so long as the references do not occur back to back.
    /// For example:
    /// <code>
    /// tree.Traverse(x=>x.DoThis, TreeTraversalType.DepthFirst, TreeTraversalDirection.TopDown);
    /// tree.Traverse(x=>x.DoThat, TreeTraversalType.DepthFirst, TreeTraversalDirection.TopDown);
    /// </code>
    /// is not the same as
    /// <code>
    /// tree.Traverse(x=>{x.DoThis(); x.DoThat();}, TreeTraversalType.DepthFirst, TreeTraversalDirection.TopDown);
    /// </code>
    /// </remarks>
    public enum TreeTraversalType 
    {
        /// <summary>
        /// Process all items of a node starting with the root node before moving horizontally to the siblings.
        /// </summary>
        DepthFirst, 
        /// <summary>
        /// Process a node starting with the root node before moving vertically to the children.
        /// </summary>
        BreadthFirst
    }

    /// <summary>
    /// Describes the direction you want your tree traversed.
    /// </summary>
    public enum TreeTraversalDirection { TopDown, BottomUp}
}
