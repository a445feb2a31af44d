/*
 * Holds a RobotStudio project object paired with a Matrix4, both public and mutable.
 */
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;

namespace SC_SmartGripper
{
    public class AttachmentData
    {
        public ProjectObject po_Attached;
        public Matrix4 m4_Origin;
    }
}
