using UnityEngine;

class ShootUtils
{
    /// <summary>
    /// Returns true with an aim point only when the target is within 5 degrees of the shot
    /// direction in the horizontal plane; otherwise futurePos stays zero.
    /// </summary>
    public static bool ShootPosPrediction(Vector3 shootStartPos, Vector3 shootDir, Vector3 targetPos, Vector3 targetVel, out Vector3 futurePos)
    {
        futurePos = Vector3.zero;

        // Height is dropped from both vectors so only the horizontal angle is compared.
        Vector3 vectorA2M = targetPos - shootStartPos;
        vectorA2M.y = 0;
        Vector3 direction = new Vector3(shootDir.x, 0, shootDir.z);
        float angle = Vector3.Angle(direction, vectorA2M.normalized); //In dergrees

        if (angle < 5.0f) // Maxim angle
        {
            // Plane through the target, facing along its movement; the shot line crosses it where
            // the target will be. A zero velocity gives a zero normal, the dot below is 0, and no
            // prediction is made.
            Vector3 normal = Vector3.Cross(targetVel.normalized, Vector3.up);
            Vector3 intersection;
            if (LinePlaneIntersection(out intersection, shootStartPos, shootDir, normal, targetPos))
            {
                futurePos = intersection;
                return true;
            }
        }

        return false;
    }

    public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint)
    {
        intersection = Vector3.zero;

        //calculate the distance between the linePoint and the line-plane intersection point
        float dist = Vector3.Dot(planePoint - linePoint, planeNormal);
        // Zero when the line runs parallel to the plane; that case returns false to avoid dividing
        // by zero.
        float dot = Vector3.Dot(lineVec, planeNormal);

        if (dot != 0)
        {
            //line and plane are not parallel
            float d = dist / dot;
            Vector3 p = lineVec * d;
            intersection = linePoint + p;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The outputs are a point and direction of the line shared by both planes; lineVec is not
    /// normalized.
    /// </summary>
    public static bool PlanePlaneIntersection(out Vector3 linePoint, out Vector3 lineVec, Vector3 plane1Normal, Vector3 plane1Position, Vector3 plane2Normal, Vector3 plane2Position)
    {
        linePoint = Vector3.zero;
        lineVec = Vector3.zero;

        //get the intersection line direction
        //this is perpendicular to both plane normals, so get the cross product of both normal vectors
        lineVec = Vector3.Cross(plane1Normal, plane2Normal);

        //next is to calculate a point on the line
        //first get a direction that is orthogonal to the second plane and the intersection line (cross products again)
        Vector3 ldir = Vector3.Cross(plane2Normal, lineVec);

        //get the dot product of the first plane's normal and this new direction
        float denominator = Vector3.Dot(plane1Normal, ldir);

        //make sure it's valid (ie: the planes are not parallel, and thus intersect)
        if (Mathf.Abs(denominator) > 0.006f)
        {
            //get a vector from a point in the first plane to a point in the second plane
            Vector3 plane1ToPlane2 = plane1Position - plane2Position;

            //use the dot product of this vector and the first plane normal (divided by the denominator) to get a scalar
            float scalar = Vector3.Dot(plane1Normal, plane1ToPlane2) / denominator;

            //use the scalar to get a point on our line
            linePoint = plane2Position + (scalar * ldir);

            //job done, return true
            return true;
        }

        //if we make it to here the planes must have been parallel - return false!
        return false;
    }
}
