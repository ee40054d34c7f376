namespace ZenriRel.Graphics
{
    /// <summary>
    /// One light as the shaders read it: the field names are the member names of the Cg light
    /// struct. Positions, colours and directions hold x, y, z.
    /// </summary>
    public struct cgLightStruct
    {
        public float[] mPosition;
        public float[] mColor;
        public float[] mDirection;
        public float mEnergy;
        public float mMaxDistance;
        public float mLinearAttenuation;
        public float mQuadraticAttenuation;
    }
}
