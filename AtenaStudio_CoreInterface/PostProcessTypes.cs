/*
 * Enums for result kinds, data locations and formats, color scales and drawing methods, and
 * ColorScaleSettings, which carries the color scale and iso-area choice of one result type between
 * managed code and the native post-processor. ResultType and ColorScaleTypes cross to native code
 * as integers, so reordering their members changes what native code receives.
 */
namespace AtenaStudio_CoreInterface
{
    public enum ResultType
    {
        SCALARS,
        EVOLUTION_1D,
        VECTORS,
        TENSORS
    }

    public enum DataLocation
    {
        NONE,
        NODES,
        INTEGRATION_POINTS
    }

    public enum DataFormat
    {
        SCALAR,
        VECTOR,
        TENSOR
    }

    public enum ColorScaleTypes
    {
        Rainbow,
        Grayscale,
        BlueRed
    }

    public enum OpenGLDrawingMethod
    {
        Immediate,
        DisplayLists,
        VertexArrays,
        VertexBufferObject,
        VBO_and_IBO
    }

    public class ModelViewStyle
    {
    }

    public class ColorScaleSettings
    {
        public ResultType ResultsType { get; private set; }
        public ColorScaleTypes ColorScaleType { get; set; }
        public bool DrawIsoAreas { get; set; }

        unsafe public ColorScaleSettings(CCPostProcess* postProcess, ColorScaleTypes type, bool drawIsoAreas, ResultType resultType)
        {
            this.ResultsType = resultType;
            this.ColorScaleType = type;
            this.DrawIsoAreas = drawIsoAreas;
        }

        /// <summary>The settings the post-processor holds for the result type.</summary>
        unsafe public ColorScaleSettings(CCPostProcess* postProcess, ResultType resultType)
        {
            int type;
            bool drawIsoAreas;
            NativeCore.GetColorScale(postProcess, (int)resultType, out type, out drawIsoAreas);
            this.ResultsType = resultType;
            // A cast int is not range-checked, so a native value outside the three members becomes
            // an unnamed ColorScaleTypes value.
            this.ColorScaleType = (ColorScaleTypes)type;
            this.DrawIsoAreas = drawIsoAreas;
        }

        unsafe public bool SetColorScaleInPostProcessObject(CCPostProcess* postProcess)
        {
            // A null pointer returns false and writes nothing.
            if (postProcess == null)
                return false;
            // Writes the scale for this settings' result type only; other result types keep
            // theirs.
            NativeCore.SetColorScale(postProcess, (int)this.ResultsType, (int)this.ColorScaleType, this.DrawIsoAreas);
            return true;
        }
    }
}
