/*
 * Binds LockStep to protocol id 6 and calls UnInitialize on each instance before ProtoCacher
 * stores it.
 */
namespace Net.vellabex.structor {
    class LockStepStructor : IProtoStructor<LockStep> {
        public LockStepStructor(int maxSize) : base(maxSize) {

        }

        public override int PId {
            get {
                return 6;
            }
        }

        protected override void DestructorImpl(LockStep t) {
            t.UnInitialize();
        }
    }
}
