/*
 * Exception type for behavior tree errors, carrying only a message.
 */
namespace SeldaDex.Machines.BehaviorTree {
    public class Exception : System.Exception{
        public Exception(string message): base(message){

        }
    }
}
