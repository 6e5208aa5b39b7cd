namespace Evteria.RemoteOperator
{
    /// <summary>
    /// Numbers and characters the factory and the presenter name instead of writing literals.
    /// </summary>
    public static class Constants
    {
        public const int ZERO = 0;
        public const int ONE = 1;
        public const int HUNDRED = 100;
        public const int TEN_THOUSAND = 10000;
        public const int ONE_HUNDRED_MILLION = 100000000;
        public const char ZERO_CHAR = '0';
    }
}
