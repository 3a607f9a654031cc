/*
 * Holds the settings for generating a series of cut planes (start and end points, a direction, a
 * plane count and a whole-model option), together with the resulting GeneratedPlanes list and the
 * ReferencePlane they are compared with. IsEnabled and IsValid decide whether Planes1DEvolution
 * integrates the generated planes. The two Was...Changed flags are plain state that other code
 * reads and sets. The plane list is exposed by reference through GeneratedPlanes, so code holding
 * a generator fills and reads it directly.
 */
using System;
using System.Collections.Generic;


namespace AtenaStudio_CoreInterface
{
    public class PlanesGenerator
    {
        private double xMin;
        private double xMax;
        private double yMin;
        private double yMax;
        private double zMin;
        private double zMax;
        public Boolean IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; } } private Boolean _IsEnabled;
        public Boolean IsValid { get { return _IsValid; } set { _IsValid = value; } } private Boolean _IsValid;
        public Boolean WasDefinitionChanged { get { return _WasDefinitionChanged; } set { _WasDefinitionChanged = value; } } private Boolean _WasDefinitionChanged;
        public Boolean WasVisibilityChanged { get { return _WasVisibilityChanged; } set { _WasVisibilityChanged = value; } } private Boolean _WasVisibilityChanged;
        public double GenerateStartX { get { return _GenerateStartX; } set { _GenerateStartX = value; } } private double _GenerateStartX;
        public double GenerateStartY { get { return _GenerateStartY; } set { _GenerateStartY = value; } } private double _GenerateStartY;
        public double GenerateStartZ { get { return _GenerateStartZ; } set { _GenerateStartZ = value; } } private double _GenerateStartZ;
        public double GenerateEndX { get { return _GenerateEndX; } set { _GenerateEndX = value; } } private double _GenerateEndX;
        public double GenerateEndY { get { return _GenerateEndY; } set { _GenerateEndY = value; } } private double _GenerateEndY;
        public double GenerateEndZ { get { return _GenerateEndZ; } set { _GenerateEndZ = value; } } private double _GenerateEndZ;
        public double GenerateDirectionX { get { return _GenerateDirectionX; } set { _GenerateDirectionX = value; } } private double _GenerateDirectionX;
        public double GenerateDirectionY { get { return _GenerateDirectionY; } set { _GenerateDirectionY = value; } } private double _GenerateDirectionY;
        public double GenerateDirectionZ { get { return _GenerateDirectionZ; } set { _GenerateDirectionZ = value; } } private double _GenerateDirectionZ;
        public Boolean GenerateOverWholeModel { get { return _GenerateOverWholeModel; } set { _GenerateOverWholeModel = value; } } private Boolean _GenerateOverWholeModel;
        public int PlanesToGenerate { get { return _PlanesToGenerate; } set { _PlanesToGenerate = value; } } private int _PlanesToGenerate;
        public Boolean AreShownGeneratedPlanes { get { return _AreShownGeneratedPlanes; } set { _AreShownGeneratedPlanes = value; } } private Boolean _AreShownGeneratedPlanes;
        /// <summary>
        /// Set only by a constructor and exposed without a setter, so the reference plane object
        /// stays the same for the generator's lifetime.
        /// </summary>
        public PlaneDefinition ReferencePlane { get { return referencePlane; } } private PlaneDefinition referencePlane;
        /// <summary>
        /// The list object is fixed at construction but handed out by reference, so callers can add
        /// or remove planes. Planes1DEvolution compares consecutive entries when placing the
        /// reference plane, so their order matters.
        /// </summary>
        public List<PlaneDefinition> GeneratedPlanes { get { return generatedPlanes; } } private List<PlaneDefinition> generatedPlanes;


        /// <summary>
        /// Copies each generated plane through the PlaneDefinition copy constructor, so the new
        /// generator owns separate plane objects, while the reference plane is the one passed in
        /// rather than the source's. All settings and flags are copied unchanged. Build a
        /// Planes1DEvolution copy against this generator afterwards so its annotations re-bind to
        /// these new planes by ID.
        /// </summary>
        public PlanesGenerator(PlanesGenerator generator, PlaneDefinition plane) {
            referencePlane = plane;
            generatedPlanes = new List<PlaneDefinition>();
            foreach (PlaneDefinition _plane in generator.generatedPlanes) {
                generatedPlanes.Add(new PlaneDefinition(_plane));
            }
            this._IsEnabled = generator._IsEnabled;
            this._IsValid = generator._IsValid;
            this._WasVisibilityChanged = generator._WasVisibilityChanged;
            this._WasDefinitionChanged = generator._WasDefinitionChanged;
            this._GenerateDirectionX = generator._GenerateDirectionX;
            this._GenerateDirectionY = generator._GenerateDirectionY;
            this._GenerateDirectionZ = generator._GenerateDirectionZ;
            this._GenerateStartX = generator._GenerateStartX;
            this._GenerateStartY = generator._GenerateStartY;
            this._GenerateStartZ = generator._GenerateStartZ;
            this._GenerateEndX = generator._GenerateEndX;
            this._GenerateEndY = generator._GenerateEndY;
            this._GenerateEndZ = generator._GenerateEndZ;
            this._PlanesToGenerate = generator._PlanesToGenerate;
            this._GenerateOverWholeModel = generator._GenerateOverWholeModel;
            this._AreShownGeneratedPlanes = generator._AreShownGeneratedPlanes;
        }

        /// <summary>
        /// Starts disabled and not valid, so no generated planes are integrated yet; the defaults
        /// are ten planes over the whole model, shown, with zero start, end and direction vectors
        /// and an empty plane list.
        /// </summary>
        public PlanesGenerator(PlaneDefinition referencePlane) {
            this.referencePlane = referencePlane;
            this.generatedPlanes = new List<PlaneDefinition>();
            this._IsEnabled = false;
            this._IsValid = false;
            this._WasVisibilityChanged = false;
            this._WasDefinitionChanged = false;
            this._GenerateDirectionX = 0.0;
            this._GenerateDirectionY = 0.0;
            this._GenerateDirectionZ = 0.0;
            this._GenerateStartX = 0.0;
            this._GenerateStartY = 0.0;
            this._GenerateStartZ = 0.0;
            this._GenerateEndX = 0.0;
            this._GenerateEndY = 0.0;
            this._GenerateEndZ = 0.0;
            this._PlanesToGenerate = 10;
            this._GenerateOverWholeModel = true;
            this._AreShownGeneratedPlanes = true;
        }
    }
}
