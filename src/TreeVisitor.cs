/// <summary>
/// Callback that takes one node's data of type T and returns nothing.
/// </summary>
internal delegate void TreeVisitor<T>(T nodeData);
