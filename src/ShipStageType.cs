namespace SmileUtil
{
    /// <summary>
    /// Medical ship stage reward choice: 0 is not chosen yet, otherwise mType holds the chosen item type.
    /// </summary>
    public enum ShipStageType
    {
        unselect = 0,
    }
}
