/**
 * \namespace ZenriRel.Base
 * 
 * \brief Contains the fundamental classes of the ZenriRel.
 */
namespace ZenriRel.Base
{
    /**
     * \class Singleton
     * 
     * \brief Singleton class using static constructor generic.
     *  
     * Usage:
     * 
     * \code
     * Timer timerSingleton=Singleton<Timer>.Instance;     
     * 
     * \endcode
     * 
     */
    public class Singleton<T> where T : new()
    {  
       
       /// <summary>
       /// Created once by the static constructor and never reassigned, so every caller of Instance
       /// shares the same object for the life of the application domain.
       /// </summary>
       private static readonly T instance; 
       
       /// Gets the instance of the Singleton
       /// @return instance
       public static T Instance
       {
          get
          { 
              return instance;
          }
       }
      
       /// This is the static constructor which
       /// will only be invoked one time.
       static Singleton ()
       {  
             // The runtime runs this constructor at most once per closed type T, so
             // Singleton<Timer> and Singleton<EngineCore> each hold their own instance.
             instance = new T();
       }
    }
}
