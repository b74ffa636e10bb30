namespace APP1
{
    /// <summary>
    /// File send progress callback: a count of bytes just sent and the progress in hundredths of a
    /// percent (0 to 10000), or 0 and -1 when the send has ended.
    /// </summary>
    public interface UpdateUI
    {
        void update(int number, double sentPercent);
    }
}
