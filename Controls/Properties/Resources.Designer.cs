namespace Controls.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Controls.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string acm1P4 {
            get {
                return ResourceManager.GetString("acm1P4", resourceCulture);
            }
        }
        
        public static string answer_gt {
            get {
                return ResourceManager.GetString("answer_gt", resourceCulture);
            }
        }
        
        public static string closed {
            get {
                return ResourceManager.GetString("closed", resourceCulture);
            }
        }
        
        public static string communication {
            get {
                return ResourceManager.GetString("communication", resourceCulture);
            }
        }
        
        public static string compensation {
            get {
                return ResourceManager.GetString("compensation", resourceCulture);
            }
        }
        
        public static string connection {
            get {
                return ResourceManager.GetString("connection", resourceCulture);
            }
        }
        
        public static string control_high {
            get {
                return ResourceManager.GetString("control_high", resourceCulture);
            }
        }
        
        public static string control_low {
            get {
                return ResourceManager.GetString("control_low", resourceCulture);
            }
        }
        
        public static string control_mode {
            get {
                return ResourceManager.GetString("control_mode", resourceCulture);
            }
        }
        
        public static string control_window {
            get {
                return ResourceManager.GetString("control_window", resourceCulture);
            }
        }
        
        public static string correction {
            get {
                return ResourceManager.GetString("correction", resourceCulture);
            }
        }
        
        public static string correction_1 {
            get {
                return ResourceManager.GetString("correction_1", resourceCulture);
            }
        }
        
        public static string correction_2 {
            get {
                return ResourceManager.GetString("correction_2", resourceCulture);
            }
        }
        
        public static string crc {
            get {
                return ResourceManager.GetString("crc", resourceCulture);
            }
        }
        
        public static string current {
            get {
                return ResourceManager.GetString("current", resourceCulture);
            }
        }
        
        public static string current_input {
            get {
                return ResourceManager.GetString("current_input", resourceCulture);
            }
        }
        
        public static string current_out_of_range {
            get {
                return ResourceManager.GetString("current_out_of_range", resourceCulture);
            }
        }
        
        public static string current_phase {
            get {
                return ResourceManager.GetString("current_phase", resourceCulture);
            }
        }
        
        public static string current_primary {
            get {
                return ResourceManager.GetString("current_primary", resourceCulture);
            }
        }
        
        public static string current_secondary {
            get {
                return ResourceManager.GetString("current_secondary", resourceCulture);
            }
        }
        
        public static string date {
            get {
                return ResourceManager.GetString("date", resourceCulture);
            }
        }
        
        public static string date_calib {
            get {
                return ResourceManager.GetString("date_calib", resourceCulture);
            }
        }
        
        public static string exception {
            get {
                return ResourceManager.GetString("exception", resourceCulture);
            }
        }
        
        public static string filter {
            get {
                return ResourceManager.GetString("filter", resourceCulture);
            }
        }
        
        public static string filter_const {
            get {
                return ResourceManager.GetString("filter_const", resourceCulture);
            }
        }
        
        public static string firmware {
            get {
                return ResourceManager.GetString("firmware", resourceCulture);
            }
        }
        
        public static string four_w {
            get {
                return ResourceManager.GetString("four_w", resourceCulture);
            }
        }
        
        public static string frequency {
            get {
                return ResourceManager.GetString("frequency", resourceCulture);
            }
        }
        
        public static string hight {
            get {
                return ResourceManager.GetString("hight", resourceCulture);
            }
        }
        
        public static string hight_s {
            get {
                return ResourceManager.GetString("hight_s", resourceCulture);
            }
        }
        
        public static string input {
            get {
                return ResourceManager.GetString("input", resourceCulture);
            }
        }
        
        public static string insertedTI {
            get {
                return ResourceManager.GetString("insertedTI", resourceCulture);
            }
        }
        
        public static string insertedTU {
            get {
                return ResourceManager.GetString("insertedTU", resourceCulture);
            }
        }
        
        public static string inverted {
            get {
                return ResourceManager.GetString("inverted", resourceCulture);
            }
        }
        
        public static string linear {
            get {
                return ResourceManager.GetString("linear", resourceCulture);
            }
        }
        
        public static string low {
            get {
                return ResourceManager.GetString("low", resourceCulture);
            }
        }
        
        public static string low_s {
            get {
                return ResourceManager.GetString("low_s", resourceCulture);
            }
        }
        
        public static string max {
            get {
                return ResourceManager.GetString("max", resourceCulture);
            }
        }
        
        public static string max_s {
            get {
                return ResourceManager.GetString("max_s", resourceCulture);
            }
        }
        
        public static string measured_q {
            get {
                return ResourceManager.GetString("measured_q", resourceCulture);
            }
        }
        
        public static string min {
            get {
                return ResourceManager.GetString("min", resourceCulture);
            }
        }
        
        public static string min_s {
            get {
                return ResourceManager.GetString("min_s", resourceCulture);
            }
        }
        
        public static string no {
            get {
                return ResourceManager.GetString("no", resourceCulture);
            }
        }
        
        public static string note {
            get {
                return ResourceManager.GetString("note", resourceCulture);
            }
        }
        
        public static string opened {
            get {
                return ResourceManager.GetString("opened", resourceCulture);
            }
        }
        
        public static string or_linear {
            get {
                return ResourceManager.GetString("or_linear", resourceCulture);
            }
        }
        
        public static string out_range {
            get {
                return ResourceManager.GetString("out_range", resourceCulture);
            }
        }
        
        public static string output_close {
            get {
                return ResourceManager.GetString("output_close", resourceCulture);
            }
        }
        
        public static string output_mode {
            get {
                return ResourceManager.GetString("output_mode", resourceCulture);
            }
        }
        
        public static string output_open {
            get {
                return ResourceManager.GetString("output_open", resourceCulture);
            }
        }
        
        public static string output_type {
            get {
                return ResourceManager.GetString("output_type", resourceCulture);
            }
        }
        
        public static string own_linear {
            get {
                return ResourceManager.GetString("own_linear", resourceCulture);
            }
        }
        
        public static string pot {
            get {
                return ResourceManager.GetString("pot", resourceCulture);
            }
        }
        
        public static string power {
            get {
                return ResourceManager.GetString("power", resourceCulture);
            }
        }
        
        public static string protocol {
            get {
                return ResourceManager.GetString("protocol", resourceCulture);
            }
        }
        
        public static string reply {
            get {
                return ResourceManager.GetString("reply", resourceCulture);
            }
        }
        
        public static string resolution {
            get {
                return ResourceManager.GetString("resolution", resourceCulture);
            }
        }
        
        public static string sensor_compen {
            get {
                return ResourceManager.GetString("sensor_compen", resourceCulture);
            }
        }
        
        public static string serial {
            get {
                return ResourceManager.GetString("serial", resourceCulture);
            }
        }
        
        public static string set_current_a {
            get {
                return ResourceManager.GetString("set_current_a", resourceCulture);
            }
        }
        
        public static string set_power_a {
            get {
                return ResourceManager.GetString("set_power_a", resourceCulture);
            }
        }
        
        public static string steady_current {
            get {
                return ResourceManager.GetString("steady_current", resourceCulture);
            }
        }
        
        public static string swap {
            get {
                return ResourceManager.GetString("swap", resourceCulture);
            }
        }
        
        public static string switch_level {
            get {
                return ResourceManager.GetString("switch_level", resourceCulture);
            }
        }
        
        public static string switch_output {
            get {
                return ResourceManager.GetString("switch_output", resourceCulture);
            }
        }
        
        public static string three_w {
            get {
                return ResourceManager.GetString("three_w", resourceCulture);
            }
        }
        
        public static string three_w_y {
            get {
                return ResourceManager.GetString("three_w_y", resourceCulture);
            }
        }
        
        public static string today {
            get {
                return ResourceManager.GetString("today", resourceCulture);
            }
        }
        
        public static string trimmer {
            get {
                return ResourceManager.GetString("trimmer", resourceCulture);
            }
        }
        
        public static string two_w {
            get {
                return ResourceManager.GetString("two_w", resourceCulture);
            }
        }
        
        public static string two_w_n {
            get {
                return ResourceManager.GetString("two_w_n", resourceCulture);
            }
        }
        
        public static string uncheck_carefully {
            get {
                return ResourceManager.GetString("uncheck_carefully", resourceCulture);
            }
        }
        
        public static string value {
            get {
                return ResourceManager.GetString("value", resourceCulture);
            }
        }
        
        public static string values {
            get {
                return ResourceManager.GetString("values", resourceCulture);
            }
        }
        
        public static string values_mem {
            get {
                return ResourceManager.GetString("values_mem", resourceCulture);
            }
        }
        
        public static string values_trim {
            get {
                return ResourceManager.GetString("values_trim", resourceCulture);
            }
        }
        
        public static string voltage {
            get {
                return ResourceManager.GetString("voltage", resourceCulture);
            }
        }
        
        public static string voltage_input {
            get {
                return ResourceManager.GetString("voltage_input", resourceCulture);
            }
        }
        
        public static string voltage_primary {
            get {
                return ResourceManager.GetString("voltage_primary", resourceCulture);
            }
        }
        
        public static string voltage_secondary {
            get {
                return ResourceManager.GetString("voltage_secondary", resourceCulture);
            }
        }
        
        public static string voltageLL {
            get {
                return ResourceManager.GetString("voltageLL", resourceCulture);
            }
        }
        
        public static string voltageLN {
            get {
                return ResourceManager.GetString("voltageLN", resourceCulture);
            }
        }
        
        public static string warning {
            get {
                return ResourceManager.GetString("warning", resourceCulture);
            }
        }
        
        public static string width {
            get {
                return ResourceManager.GetString("width", resourceCulture);
            }
        }
        
        public static string width_s {
            get {
                return ResourceManager.GetString("width_s", resourceCulture);
            }
        }
        
        public static string yes {
            get {
                return ResourceManager.GetString("yes", resourceCulture);
            }
        }
    }
}
