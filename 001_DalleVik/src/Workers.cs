namespace DalleVik
{
    /// <summary>
    /// The application's single worker holder, created once when the app starts.
    /// </summary>
    public class Workers
    {
        private static Workers instance;

        public static Workers Instance
        {
            get
            {
                try
                {
                    if (instance == null)
                        instance = new Workers();
                    return instance;
                }
                catch (System.Exception e) { ExceptionHandler.HandleException(e); }

                return null;
            }
        }
    }
}
