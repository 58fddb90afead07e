namespace Verse
{
    public class BiteablePawn : Pawn
    {
        // Set by a zombie's bite.
        public bool bitten;

        // Only humanlike pawns rise again.
        public bool CanReanimate() => RaceProps.Humanlike;
    }
}
