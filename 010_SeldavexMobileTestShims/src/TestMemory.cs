/*
 * Reports memory usage on request. It can force a garbage collection, or return managed, native or
 * combined memory figures as JSON built from MemoryInformation. Native and virtual sizes come from
 * the injected IMemory, read as the first and second entries of the array that GetNativeMemorySize
 * returns.
 */
using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.Test.Shims
{
    /// <summary>
    /// Action : Test Memory interactions
    ///     - None
    ///     - GCCollect
    ///     - GetTotalManagedMemory
    ///     - GetTotalNativeMemory
    ///     - GetTotalMemory
    /// </summary>
    public class TestMemory : IShim
    {
        public enum TestCoreActions {
            None,
            GCCollect,
            GetTotalManagedMemory,
            GetTotalNativeMemory,
            GetTotalMemory
        }

        private IMemory nativeMemory = null;

        /// <summary>
        /// Private, so callers must go through the constructor that takes an IMemory.
        /// </summary>
        private TestMemory(){}

        public TestMemory(IMemory memory)
        {
            nativeMemory = memory;
        }

        public string Id
        {
            get { return "TestMemory"; }
        }

        public string Action(string message, Dictionary<string, string> args)
        {            
            // Parsing ignores case. "None" parses but has no case of its own, so it throws from
            // the default.
            var id = (TestCoreActions)Enum.Parse(typeof(TestCoreActions), message, true);

            MemoryInformation memoryData = null;

            switch (id)
            {                
                case TestCoreActions.GCCollect:
                    // Replies with the action name as received.
                    GC.Collect();
                    break;
                case TestCoreActions.GetTotalManagedMemory:
                    // GetTotalMemory(false) reports without forcing a collection first. Unset
                    // fields stay 0, giving for example
                    // {"ManagedMemory":123456,"NativeMemory":0,"VirtualMemory":0}.
                    memoryData = new MemoryInformation{ManagedMemory = GC.GetTotalMemory(false)};
                    message = MemoryInformation.SerializeMemoryData(memoryData);
                    break;
                case TestCoreActions.GetTotalNativeMemory:
                {
                    var nativeMemorySize = nativeMemory.GetNativeMemorySize();
                    // Only the first array entry is used; managed and virtual stay 0.
                    memoryData = new MemoryInformation{NativeMemory = nativeMemorySize[0]};
                    message = MemoryInformation.SerializeMemoryData(memoryData);                    
                }
                break;
                case TestCoreActions.GetTotalMemory:
                {
                    var nativeMemorySize = nativeMemory.GetNativeMemorySize();
                    memoryData = new MemoryInformation{                         
                        NativeMemory = nativeMemorySize[0],
                        VirtualMemory = nativeMemorySize[1],
                        ManagedMemory = GC.GetTotalMemory(false)
                    };
                    message = MemoryInformation.SerializeMemoryData(memoryData);
                }
                break;                
                default:
                    throw new ArgumentException("Invalid action received"); 
            }                
            return message;
        }
        /// <summary>
        /// Unlike the GetTotalMemory action, this collects garbage before reading, so the managed
        /// figure is taken after a collection. It returns the object rather than JSON.
        /// </summary>
        public MemoryInformation GetTotalMemory() 
        {
            GC.Collect();
            var ext = nativeMemory.GetNativeMemorySize();
            return new MemoryInformation{ 
                NativeMemory = ext[0], 
                VirtualMemory = ext[1], 
                ManagedMemory = GC.GetTotalMemory(false)
            };
        }       

    }
}
