/// <summary>
/// Empty panel component that adds no members to MonoBehaviourEx.
/// </summary>
public class purchaseRestorePanel : MonoBehaviourEx
{
}
