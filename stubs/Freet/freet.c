/*
 * Stand-in for FREET (Freet.dll), the native Latin Hypercube Sampling library, which is Windows-only and can't be had
 * here. It keeps the categories, normal random variables and random fields over given points,
 * samples them by LHS when RunWnd is called (the FREET window), keeps result variables and loads/saves its state as text.
 * GartaLia's App.config maps the mangled entry points of FreetUtils.Methods to these plain names (Mono dllmap).
 */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define DEFAULT_SIMULATIONS 10
#define NAME_LEN 256

typedef struct { char name[NAME_LEN]; double mean, std; double *samples; } variable_t;
typedef struct { char name[NAME_LEN]; int points; double *coords, mean, std, dx, dy, dz; double *samples; } field_t;
typedef struct { char name[NAME_LEN]; int nvar, nfield; variable_t *vars; field_t *fields; } category_t;
typedef struct { char name[NAME_LEN]; double *values; } result_t;

static int simulations = DEFAULT_SIMULATIONS, sampled = 0, ncat = 0, nres = 0;
static unsigned long long seed = 1, state = 1;
static category_t *cats = NULL;
static result_t *results = NULL;

static void copy_name(char *target, const char *name) { strncpy(target, name ? name : "", NAME_LEN - 1); target[NAME_LEN - 1] = 0; }

static void clear_categories(void)
{
    for (int c = 0; c < ncat; c++) {
        for (int v = 0; v < cats[c].nvar; v++) free(cats[c].vars[v].samples);
        for (int f = 0; f < cats[c].nfield; f++) { free(cats[c].fields[f].coords); free(cats[c].fields[f].samples); }
        free(cats[c].vars); free(cats[c].fields);
    }
    free(cats); cats = NULL; ncat = 0; sampled = 0;
}

static void clear_results(void)
{
    for (int r = 0; r < nres; r++) free(results[r].values);
    free(results); results = NULL; nres = 0;
}

void LHSSetCountCategories(int num)
{
    clear_categories();
    ncat = num > 0 ? num : 0;
    cats = calloc(ncat > 0 ? ncat : 1, sizeof(category_t));
}

void LHSSetCategory(int c, int g, int d, const char *p)
{
    if (c < 1 || c > ncat) return;
    category_t *cat = &cats[c - 1];
    copy_name(cat->name, p);
    cat->nvar = g; cat->nfield = d;
    cat->vars = calloc(g > 0 ? g : 1, sizeof(variable_t));
    cat->fields = calloc(d > 0 ? d : 1, sizeof(field_t));
}

void LHSSetRandomVariable(int numCat, int numVar, const char *name, double mean, double std, int dis)
{
    if (numCat < 1 || numCat > ncat || numVar < 1 || numVar > cats[numCat - 1].nvar) return;
    variable_t *v = &cats[numCat - 1].vars[numVar - 1];
    copy_name(v->name, name); v->mean = mean; v->std = std;
}

void LHSSetRandomField(int numCat, int numField, const char *name, int numPoints, const double *points,
                       double mean, double std, double dx, double dy, double dz)
{
    if (numCat < 1 || numCat > ncat || numField < 1 || numField > cats[numCat - 1].nfield) return;
    field_t *f = &cats[numCat - 1].fields[numField - 1];
    copy_name(f->name, name);
    f->points = numPoints; f->mean = mean; f->std = std; f->dx = dx; f->dy = dy; f->dz = dz;
    free(f->coords);
    f->coords = malloc(sizeof(double) * 3 * (numPoints > 0 ? numPoints : 1));
    if (points) memcpy(f->coords, points, sizeof(double) * 3 * numPoints);
}

static double uniform01(void)
{
    state ^= state >> 12; state ^= state << 25; state ^= state >> 27;
    return ((state * 2685821657736338717ULL) >> 11) * (1.0 / 9007199254740992.0);
}

/* inverse of the standard normal distribution function (Acklam) */
static double normal_inverse(double p)
{
    static const double a[] = { -3.969683028665376e+01, 2.209460984245205e+02, -2.759285104469687e+02, 1.383577518672690e+02, -3.066479806614716e+01, 2.506628277459239e+00 };
    static const double b[] = { -5.447609879822406e+01, 1.615858368580409e+02, -1.556989798598866e+02, 6.680131188771972e+01, -1.328068155288572e+01 };
    static const double c[] = { -7.784894002430293e-03, -3.223964580411365e-01, -2.400758277161838e+00, -2.549732539343734e+00, 4.374664141464968e+00, 2.938163982698783e+00 };
    static const double d[] = { 7.784695709041462e-03, 3.224671290700398e-01, 2.445134137142996e+00, 3.754408661907416e+00 };
    double q, r;
    if (p < 0.02425) {
        q = sqrt(-2 * log(p));
        return (((((c[0] * q + c[1]) * q + c[2]) * q + c[3]) * q + c[4]) * q + c[5]) / ((((d[0] * q + d[1]) * q + d[2]) * q + d[3]) * q + 1);
    }
    if (p > 1 - 0.02425) {
        q = sqrt(-2 * log(1 - p));
        return -(((((c[0] * q + c[1]) * q + c[2]) * q + c[3]) * q + c[4]) * q + c[5]) / ((((d[0] * q + d[1]) * q + d[2]) * q + d[3]) * q + 1);
    }
    q = p - 0.5; r = q * q;
    return (((((a[0] * r + a[1]) * r + a[2]) * r + a[3]) * r + a[4]) * r + a[5]) * q / (((((b[0] * r + b[1]) * r + b[2]) * r + b[3]) * r + b[4]) * r + 1);
}

/* n probabilities, one in each of n equal strata, in random order */
static void lhs_probabilities(double *u, int n)
{
    int *perm = malloc(sizeof(int) * n);
    for (int i = 0; i < n; i++) perm[i] = i;
    for (int i = n - 1; i > 0; i--) { int j = (int)(uniform01() * (i + 1)); int t = perm[i]; perm[i] = perm[j]; perm[j] = t; }
    for (int i = 0; i < n; i++) u[i] = (perm[i] + 0.05 + 0.9 * uniform01()) / n;
    free(perm);
}

static void sample_field(field_t *f)
{
    int n = f->points;
    double *l = calloc((size_t)n * n, sizeof(double)), *xi = malloc(sizeof(double) * n * simulations), *u = malloc(sizeof(double) * simulations);
    /* Cholesky factor of the correlation exp(-(dx/lx)^2 - (dy/ly)^2 - (dz/lz)^2) between the points */
    for (int i = 0; i < n; i++)
        for (int j = 0; j <= i; j++) {
            double r = 0;
            for (int k = 0; k < 3; k++) {
                double len = k == 0 ? f->dx : k == 1 ? f->dy : f->dz, dist = f->coords[3 * i + k] - f->coords[3 * j + k];
                r += len > 0 ? (dist / len) * (dist / len) : (dist != 0 ? INFINITY : 0);
            }
            double s = exp(-r) + (i == j ? 1e-10 : 0);
            for (int k = 0; k < j; k++) s -= l[i * n + k] * l[j * n + k];
            l[i * n + j] = i == j ? sqrt(s > 0 ? s : 0) : (l[j * n + j] > 0 ? s / l[j * n + j] : 0);
        }
    for (int i = 0; i < n; i++) {
        lhs_probabilities(u, simulations);
        for (int s = 0; s < simulations; s++) xi[s * n + i] = normal_inverse(u[s]);
    }
    free(f->samples);
    f->samples = malloc(sizeof(double) * n * simulations);
    for (int s = 0; s < simulations; s++)
        for (int i = 0; i < n; i++) {
            double z = 0;
            for (int k = 0; k <= i; k++) z += l[i * n + k] * xi[s * n + k];
            f->samples[s * n + i] = f->mean + f->std * z;
        }
    free(l); free(xi); free(u);
}

/* the FREET window: samples every variable and field */
int LHSRunWnd(void)
{
    double *u = malloc(sizeof(double) * simulations);
    state = seed * 0x9E3779B97F4A7C15ULL + 1;
    for (int c = 0; c < ncat; c++) {
        for (int v = 0; v < cats[c].nvar; v++) {
            variable_t *var = &cats[c].vars[v];
            lhs_probabilities(u, simulations);
            free(var->samples);
            var->samples = malloc(sizeof(double) * simulations);
            for (int s = 0; s < simulations; s++) var->samples[s] = var->mean + var->std * normal_inverse(u[s]);
        }
        for (int f = 0; f < cats[c].nfield; f++) sample_field(&cats[c].fields[f]);
    }
    free(u);
    sampled = 1;
    return 1;
}

int LHSGetCountSimulations(void) { return simulations; }

double LHSGetSimulation(int numCat, int numVar, int numSim)
{
    if (!sampled || numCat < 1 || numCat > ncat || numVar < 1 || numVar > cats[numCat - 1].nvar || numSim < 1 || numSim > simulations) return NAN;
    return cats[numCat - 1].vars[numVar - 1].samples[numSim - 1];
}

void LHSGetFieldSimulation(int numCat, int numField, int numSim, double *field)
{
    if (!sampled || numCat < 1 || numCat > ncat || numField < 1 || numField > cats[numCat - 1].nfield || numSim < 1 || numSim > simulations) return;
    field_t *f = &cats[numCat - 1].fields[numField - 1];
    memcpy(field, f->samples + (size_t)(numSim - 1) * f->points, sizeof(double) * f->points);
}

void LHSSetCountResultVariables(int num)
{
    clear_results();
    nres = num > 0 ? num : 0;
    results = calloc(nres > 0 ? nres : 1, sizeof(result_t));
    for (int r = 0; r < nres; r++) {
        results[r].values = malloc(sizeof(double) * simulations);
        for (int s = 0; s < simulations; s++) results[r].values[s] = NAN;
    }
}

void LHSSetResultVariableName(int numResVar, const char *name)
{
    if (numResVar >= 1 && numResVar <= nres) copy_name(results[numResVar - 1].name, name);
}

void LHSSetResultVariable(int numResVar, int numSim, double val)
{
    if (numResVar >= 1 && numResVar <= nres && numSim >= 1 && numSim <= simulations) results[numResVar - 1].values[numSim - 1] = val;
}

static void read_name(FILE *in, char *name)
{
    if (!fgets(name, NAME_LEN, in)) { name[0] = 0; return; }
    char *start = name;
    while (*start == ' ') start++;
    memmove(name, start, strlen(start) + 1);
    name[strcspn(name, "\r\n")] = 0;
}

unsigned char LHSLoadFile(const char *name)
{
    FILE *in = fopen(name, "r");
    char key[32];
    if (!in) return 0;
    clear_categories(); clear_results();
    simulations = DEFAULT_SIMULATIONS;
    while (fscanf(in, "%31s", key) == 1) {
        int c, i, n; double a, b, x, y, z;
        if (!strcmp(key, "SIMULATIONS") && fscanf(in, "%d", &n) == 1) simulations = n > 0 ? n : DEFAULT_SIMULATIONS;
        else if (!strcmp(key, "SEED") && fscanf(in, "%d", &n) == 1) seed = (unsigned long long)n;
        else if (!strcmp(key, "CATEGORIES") && fscanf(in, "%d", &n) == 1) LHSSetCountCategories(n);
        else if (!strcmp(key, "CATEGORY") && fscanf(in, "%d %d %d", &c, &i, &n) == 3) { char nm[NAME_LEN]; read_name(in, nm); LHSSetCategory(c, i, n, nm); }
        else if (!strcmp(key, "VARIABLE") && fscanf(in, "%d %d %lf %lf", &c, &i, &a, &b) == 4) { char nm[NAME_LEN]; read_name(in, nm); LHSSetRandomVariable(c, i, nm, a, b, 0); }
        else if (!strcmp(key, "FIELD") && fscanf(in, "%d %d %d %lf %lf %lf %lf %lf", &c, &i, &n, &a, &b, &x, &y, &z) == 8) {
            char nm[NAME_LEN]; read_name(in, nm);
            double *pts = malloc(sizeof(double) * 3 * (n > 0 ? n : 1));
            for (int p = 0; p < 3 * n; p++) if (fscanf(in, "%lf", &pts[p]) != 1) pts[p] = 0;
            LHSSetRandomField(c, i, nm, n, pts, a, b, x, y, z);
            free(pts);
        }
        else if (!strcmp(key, "RESULTS") && fscanf(in, "%d", &n) == 1) LHSSetCountResultVariables(n);
        else if (!strcmp(key, "RESULT") && fscanf(in, "%d", &i) == 1) { char nm[NAME_LEN]; read_name(in, nm); LHSSetResultVariableName(i, nm); }
        else if (!strcmp(key, "VALUE") && fscanf(in, "%d %d %lf", &i, &n, &a) == 3) LHSSetResultVariable(i, n, a);
    }
    fclose(in);
    return 1;
}

void LHSSaveFile(const char *name)
{
    FILE *out = fopen(name, "w");
    if (!out) return;
    fprintf(out, "FREET_STUB 1\nSIMULATIONS %d\nSEED %llu\nCATEGORIES %d\n", simulations, seed, ncat);
    for (int c = 0; c < ncat; c++) {
        fprintf(out, "CATEGORY %d %d %d %s\n", c + 1, cats[c].nvar, cats[c].nfield, cats[c].name);
        for (int v = 0; v < cats[c].nvar; v++)
            fprintf(out, "VARIABLE %d %d %.17g %.17g %s\n", c + 1, v + 1, cats[c].vars[v].mean, cats[c].vars[v].std, cats[c].vars[v].name);
        for (int f = 0; f < cats[c].nfield; f++) {
            field_t *fl = &cats[c].fields[f];
            fprintf(out, "FIELD %d %d %d %.17g %.17g %.17g %.17g %.17g %s\n", c + 1, f + 1, fl->points, fl->mean, fl->std, fl->dx, fl->dy, fl->dz, fl->name);
            for (int p = 0; p < fl->points; p++) fprintf(out, "%.17g %.17g %.17g\n", fl->coords[3 * p], fl->coords[3 * p + 1], fl->coords[3 * p + 2]);
        }
    }
    fprintf(out, "RESULTS %d\n", nres);
    for (int r = 0; r < nres; r++) {
        fprintf(out, "RESULT %d %s\n", r + 1, results[r].name);
        for (int s = 0; s < simulations; s++)
            if (!isnan(results[r].values[s])) fprintf(out, "VALUE %d %d %.17g\n", r + 1, s + 1, results[r].values[s]);
    }
    fclose(out);
}
