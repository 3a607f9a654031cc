# Monitors against measurements: monitors.mxml as XmlMonitorUtils writes it with the GPSML map (MP monitoring points,
# MPR measured records) and the samples' outputs as MonitorsBusinessLogic.ToJson writes them
# ({sample: {monitor id: {"data": {"1": {"values": times}, "3": {"values": values}}}}}).
# A cross section is the set of monitoring points sharing a DESCRIPTION, in the order of their IDs.
# IronPython without the standard library: .NET through clr.
import clr
clr.AddReference("System.Xml")
clr.AddReference("Newtonsoft.Json")
from System import Double
from System.Globalization import CultureInfo
from System.Xml import XmlDocument, XmlNodeType
from Newtonsoft.Json import Formatting
from Newtonsoft.Json.Linq import JObject, JToken

MEASUREMENT = "monitors.csv"
COMPACT = getattr(Formatting, "None")  # None is a keyword of Python


class Record(object):
    """An element of monitors.mxml, its child elements as text attributes (ID, NAME, TIME, V1, ...)"""

    def __init__(self, node):
        for child in node.ChildNodes:
            if child.NodeType == XmlNodeType.Element:
                setattr(self, child.Name, child.InnerText)


def number(text):
    return Double.Parse(str(text), CultureInfo.InvariantCulture)


def same_time(first, second):
    return abs(first - second) <= 1e-9 * max(1.0, abs(second))


def parse_monitors_vs_measurements(xml_path):
    document = XmlDocument()
    document.Load(xml_path)
    points = sorted([Record(node) for node in document.DocumentElement.SelectNodes("MP")], key=lambda point: int(point.ID))
    records = [Record(node) for node in document.DocumentElement.SelectNodes("MPR")]
    sections = {}
    for point in points:
        sections.setdefault(point.DESCRIPTION, []).append(point)
    return (records, points, sections)


def sample_series(outputs):
    """{sample: {monitor id: [(time, value)]}}"""
    samples = {}
    parsed = JObject.Parse(outputs)
    # JObject answers attribute lookups with its JSON members: its methods are called through the type
    for sample in [p.Name for p in JObject.Properties(parsed)]:
        monitors = {}
        for monitor in [p.Name for p in JObject.Properties(parsed[sample])]:
            data = parsed[sample][monitor]["data"]
            times = [number(JToken.ToString(t, COMPACT)) for t in data["1"]["values"]]
            values = [number(JToken.ToString(v, COMPACT)) for v in data["3"]["values"]]
            monitors[monitor] = list(zip(times, values))
        samples[sample] = monitors
    return samples


def value_at(series, time):
    for t, value in series or []:
        if same_time(t, time):
            return value
    return None


def cross_section_at_time(locations, time, outputs, meas):
    """A series a sample and one for the measurement: [x, value at time], x being the point's place in the section"""
    samples = sample_series(outputs)
    section = []
    for name in sorted(samples.keys()):
        data = []
        for x, point in enumerate(locations):
            value = value_at(samples[name].get(point.ID), time)
            if value is not None:
                data.append([x, value])
        section.append({"name": name, "data": data or None})
    measured = []
    for x, point in enumerate(locations):
        for record in meas:
            if record.MP_ID == point.ID and same_time(number(record.TIME), time) and not Double.IsNaN(number(record.V1)):
                measured.append([x, number(record.V1)])
    section.append({"name": MEASUREMENT, "data": measured or None})
    if all(series["data"] is None for series in section):
        return None
    return section


def map_candidates_to_mse(xml_path, outputs):
    """Mean squared error of each sample against the measured records (those with a value), None where nothing matches"""
    records = parse_monitors_vs_measurements(xml_path)[0]
    errors = {}
    for name, monitors in sample_series(outputs).items():
        squares = []
        for record in records:
            value = value_at(monitors.get(record.MP_ID), number(record.TIME))
            if value is not None and not Double.IsNaN(number(record.V1)):
                squares.append((value - number(record.V1)) ** 2)
        errors[name] = sum(squares) / len(squares) if squares else None
    return errors
