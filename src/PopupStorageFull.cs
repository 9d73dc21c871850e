/// <summary>
/// The storage-full popup (art/ui/popup/PanelStorageFull): the storage upgrade dialog of
/// PopupStorageUpgrade, opened when the storage picked by uiInfo.storageType has no room left.
/// </summary>
public class PopupStorageFull : PopupStorageUpgrade
{
}
