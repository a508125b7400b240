namespace Structure
{
    /// <summary>
    /// Changes an object in place, e.g. reorders the lamps of an article.
    /// </summary>
    public interface IObjectModificator<T>
    {
        void Modify(T operand);
    }
}
