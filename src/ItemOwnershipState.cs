/// <summary>
/// Three ownership states an item can be in: NotOwned, Owned or Included.
/// </summary>
public enum ItemOwnershipState { NotOwned, Owned, Included }
