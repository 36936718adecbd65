/// <summary>
/// Lets an item of type T hold links to its previous and next neighbours.
/// </summary>
public interface IEZLinkedListItem<T>
{
    T prev { get; set; }
    T next { get; set; }
}
