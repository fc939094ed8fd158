/*
 * Hands out the business-logic classes through one lazily created factory object. Every service
 * property builds a fresh instance on each read, so two reads of Instance.OrderBLL give two
 * separate objects. The only state this class keeps is the cached factory itself.
 */
namespace CalmeRex.PathLab.BLL
{
    /// <summary>
    /// This BLL Factory uses the Singleton Programming Approach. 
    /// </summary>
    public class BLLFactory
    {
        /// <summary>
        /// Stays null until the first read of Instance, which then creates and stores the factory;
        /// every later read returns that same stored object.
        /// </summary>
        private static BLLFactory instance;
        public static BLLFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BLLFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// Like every property below, this returns a new object on each read, so a caller that
        /// wants one instance across several calls must keep the reference itself.
        /// </summary>
        public ServiceApiBLL ServiceApiBLL
        {
            get
            {
                return new ServiceApiBLL();
            }
        }

        public OtherBLL OtherBLL
        {
            get
            {
                return new OtherBLL();
            }
        }

        public AreaBLL AreaBLL
        {
            get
            {
                return new AreaBLL();
            }
        }

        public PackageBLL PackageBLL
        {
            get
            {
                return new PackageBLL();
            }
        }

        public TestBLL TestBLL
        {
            get
            {
                return new TestBLL();
            }
        }

        public UserBLL UserBLL
        {
            get
            {
                return new UserBLL();
            }
        }

        public OrderBLL OrderBLL
        {
            get
            {
                return new OrderBLL();
            }
        }

        public NotificationBLL NotificationBLL
        {
            get
            {
                return new NotificationBLL();
            }
        }

        public PathReportBLL PathReportBLL
        {
            get
            {
                return new PathReportBLL();
            }
        }
    }
}
