# Variation template of an ATENA input: the input with JALRIBEX marks, a category a material
# (/*##name*/ before its MATERIAL ID line) and a variable each numeric parameter of it (KEY /*#KEY*/ value).
# IronPython without the standard library: .NET through clr.
import clr
from System.IO import Directory, File, Path
from System.Text.RegularExpressions import Regex

MATERIAL = r"^\s*MATERIAL\s+ID\s+(\d+)"
PARAMETER = r"^(\s*)([A-Za-z_]\w*)\s+([-+]?\d*\.?\d+([eE][-+]?\d+)?)\s*$"
NAME = r"^\s*NAME\s+\"([^\"]+)\""


def material_name(lines, start):
    for line in lines[start + 1:]:
        if line.strip().startswith(";"):
            break
        found = Regex.Match(line, NAME)
        if found.Success:
            return found.Groups[1].Value
    return "Material " + Regex.Match(lines[start], MATERIAL).Groups[1].Value


def generate_variation_template(inp_path, out_dir):
    lines = list(File.ReadAllLines(inp_path))
    template = []
    in_material = False
    for index, line in enumerate(lines):
        if Regex.IsMatch(line, MATERIAL):
            template.append("/*##" + material_name(lines, index) + "*/")
            in_material = True
        elif in_material and line.strip().startswith(";"):
            in_material = False
        elif in_material:
            parameter = Regex.Match(line, PARAMETER)
            if parameter.Success:
                key = parameter.Groups[2].Value
                line = parameter.Groups[1].Value + key + " /*#" + key + "*/ " + parameter.Groups[3].Value
        template.append(line)
    Directory.CreateDirectory(out_dir)
    target = Path.Combine(out_dir, Path.GetFileName(inp_path))
    File.WriteAllLines(target, template)
    return target
