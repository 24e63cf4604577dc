/*
 * Enums whose integer values are what gets stored or sent, for example a product type cast to int
 * in a query string.
 */
namespace BraviBex.Model
{
    public enum ComputerStatus
    { 
        none,
        ask_game_run,
        game_run
    }

    /// <summary>
    /// Numbered like System.DayOfWeek, starting from Sunday as 0.
    /// </summary>
    public enum DayOfWeekinteger
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6
    }

    public enum ExpireAfterTypeinteger
    {
        t0 = 0,
        t1 = 1,
        t2 = 2
    }

    public enum ExpireFromOptionTypeinteger
    {
        t0 = 0,
        t1 = 1
    }

    public enum ProductTypeinteger
    {
        tovar = 0,
        paket = 1,
        compleks = 2
    }

    public enum PurchaseOptionTypeinteger
    {
        t0 = 0,
        t1 = 1
    }

    /// <summary>
    /// Member names do not match their values: s5 is 3, s9 is 4, s17 is 5 and s33 is 6.
    /// </summary>
    public enum SessionStateinteger
    {
        s0 = 0,
        s1 = 1,
        s2 = 2,
        s5 = 3,
        s9 = 4,
        s17 = 5,
        s33 = 6
    }

    public enum UserProductTimeType
    {
        t0 = 0,
        t1 = 1
    }
}
