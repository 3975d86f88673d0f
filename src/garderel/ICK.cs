/*
 * Opens, updates and closes an item for a player place in a battle room; closing takes an option
 * code.
 */
namespace garderel
{
    public interface ICK
    {
        int __sn { get; }
        void Open(IFEBattle room, FEPlayerPlace me);
        void Close(IFEBattle room, FEPlayerPlace me, int option);
        void Update(IFEBattle room, FEPlayerPlace me);
    }
}
