namespace Quamelio
{
    // None first: an item's unset budgetToExclude excludes nothing.
    public enum Budget
    {
        None, Low, All
    }
}
