# Stand-in for the Python standard library's os module. The program runs scripts with the
# standard library in a PythonLibs folder beside it (PythonExecutionService puts that folder on
# the search path); the library is not to be had here, so the script header's "import os" finds
# this file instead: the platform's built-in os functions under the name os.
import sys
if sys.platform == 'win32':
    from nt import *
else:
    from posix import *
