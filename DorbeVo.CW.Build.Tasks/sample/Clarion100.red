-- folders of this build
[Common]
*.exe = bin
