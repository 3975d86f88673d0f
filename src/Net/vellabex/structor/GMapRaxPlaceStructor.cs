/*
 * Registers three report types with ProtoCacher under protocol ids 101, 103 and 104. Their
 * DestructorImpl bodies are empty, so a freed report goes back into the cache with its fields as
 * they were. Whoever allocates it next gets those old values until it overwrites them.
 */
using garderel.vellabex;


namespace Net.vellabex.structor {
    class GMapRaxPlaceStructor : IProtoStructor<garderel.vellabex.GMapRaxPlaceReport> {
        public GMapRaxPlaceStructor(int maxSize) : base(maxSize) { }

        public override int PId {
            get {
                return 101;
            }
        }

        protected override void DestructorImpl(GMapRaxPlaceReport t) {

        }
    }


    class GMapQuesReplyReportStructor : IProtoStructor<garderel.vellabex.GMapQuesReplyReport> {
        public GMapQuesReplyReportStructor(int maxSize) : base(maxSize) { }

        public override int PId {
            get {
                return 103;
            }
        }

        protected override void DestructorImpl(GMapQuesReplyReport t) {

        }
    }

    class GMapSkillCastReportStructor : IProtoStructor<garderel.vellabex.GMapSkillCastReport> {
        public GMapSkillCastReportStructor(int maxSize) : base(maxSize) { }

        public override int PId {
            get {
                return 104;
            }
        }

        protected override void DestructorImpl(GMapSkillCastReport t) {

        }
    }

}
